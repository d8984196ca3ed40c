/*
 * Drives a question-mark hint on a block. The hint and click collider start off; when the grid
 * element is placed, the collider turns on and the hint shows only if a persisted first-display
 * flag is still true, which is then cleared. Clicking hides the hint and publishes
 * M_TUTORIAL_CLICK, another SEVEN block being placed or levelled up hides it, GAME_END destroys
 * the object, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class MTutorialBehaviour : MonoBehaviour, MessageBus.Subscriber {

	private const string M_FIRST_DISPLAY_KEY = "m_first_display_key";

	public Block attachedBlock;
	public GameObject questionMarkGO;
	public GridSystem.GridElement gridElement;
	public BoxCollider2D collider;

	private MessageBus _messageBus;

	void Awake() {
		questionMarkGO.SetActive(false);
		collider.enabled = false;
		gridElement.OnElementPlaced += HandleOnElementPlaced;
	}

	void Start() {
		_messageBus = MergedServiceProvider.GetService<MessageBus>();
		_messageBus.Subscribe(MessageBus.Topic.GAME_END, this);
		_messageBus.Subscribe(MessageBus.Topic.BLOCK_PLACE, this);
		_messageBus.Subscribe(MessageBus.Topic.BLOCK_LEVELUP, this);
	}

	void OnDestroy() {
		_messageBus.Unsubscribe(MessageBus.Topic.GAME_END, this);
		_messageBus.Unsubscribe(MessageBus.Topic.BLOCK_PLACE, this);
		_messageBus.Unsubscribe(MessageBus.Topic.BLOCK_LEVELUP, this);
	}

	/// <summary>
	/// This is only reachable after placement, since Awake disables the collider and
	/// HandleOnElementPlaced enables it.
	/// </summary>
	void OnMouseDown() {
		if (questionMarkGO.activeSelf) {
			questionMarkGO.SetActive(false);
		}

		var messagebusEvent = new MessageBus.Event(MessageBus.Topic.M_TUTORIAL_CLICK, this);
		_messageBus.Publish(messagebusEvent);
	}

	void OnEndGame() {
		Destroy(gameObject);
	}

	void OnNewBlockEmerged(IBlock block) {
		// The object casts force a reference comparison, so only a SEVEN block other than the
		// attached one hides the hint.
		if (block.type == BlockType.SEVEN && (object)block != (object)attachedBlock && questionMarkGO.activeSelf) {
			questionMarkGO.SetActive(false);
		}
	}

	private void HandleOnElementPlaced(object sender, System.EventArgs e) {
		collider.enabled = true;
		bool isFirstDisplay = Assets.Scripts.Framework.Services.ServiceLocator.GetDB().GetBool(M_FIRST_DISPLAY_KEY, true);
		if (isFirstDisplay) {
			questionMarkGO.SetActive(true);
			Assets.Scripts.Framework.Services.ServiceLocator.GetDB().SetBool(M_FIRST_DISPLAY_KEY, false);
		}
	}

	public void OnEvent(MessageBus.Event anEvent) {
		switch (anEvent.topic) {
			case MessageBus.Topic.GAME_END: {
				OnEndGame();
			}
			break;
			case MessageBus.Topic.BLOCK_PLACE: {
				var block = (IBlock)anEvent.origin;
				OnNewBlockEmerged(block);
			}
			break;
			case MessageBus.Topic.BLOCK_LEVELUP: {
				var block = (IBlock)anEvent.data["new_block"];
				OnNewBlockEmerged(block);
			}
			break;
		}
	}
}
