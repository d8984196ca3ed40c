/*
 * Scores gameplay from message bus events. Each merge is stored under its chain ID, and the whole
 * chain is scored when MERGE_CHAIN_END arrives. Exploding eights add points per block, and
 * destroyed blocks other than eights earn coins. Every rawScore change publishes SCORE_UPDATE, so
 * Start, which fetches the bus, must run before LoadState or any scored event. Init sets the
 * multiplier that finalScore applies on read.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Data;
using GridSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScoreManager : Provider, ISaveNode, IScoreManager, MessageBus.Subscriber {

    public int merges {
        get;
        private set;
    }

    public int rawScore {
        get {
            return _rawScore;
        }

        private set {
            _rawScore = value;
            PublishScoreUpdate();
        }
    }

    public float scoreMultiplier {
        get;
        private set;
    }

    public long finalScore {
        get {
            // Rounds the product up: a raw score of 105 with a multiplier of 1.5 gives 158. Before
            // Init the multiplier is 0, so this reads 0.
            return Mathf.CeilToInt(rawScore * scoreMultiplier);
        }
    }

    public int coins {
        get;
        private set;
    }

    private int _rawScore;

	private MessageBus _messageBus;
	/// <summary>
	/// Holds, for each chain ID still in progress, a snapshot array of the blocks of every merge in
	/// that chain, in arrival order.
	/// </summary>
	private Dictionary<uint, List<IBlock[]>> _chainMerges = new Dictionary<uint, List<IBlock[]>>();

    public void Init(float scoreMultiplier) {
        this.scoreMultiplier = scoreMultiplier;
    }

    public bool SaveState(ref GameData gameData) {
        var scoreData = new ScoreData();
        scoreData.merges = merges;
        scoreData.rawScore = rawScore;
        scoreData.coins = coins;
        gameData.score = scoreData;
        return true;
    }

    public bool LoadState(GameData gameData) {
        merges = gameData.score.merges;
        rawScore = gameData.score.rawScore;
        coins = gameData.score.coins;
        return true;
    }

    public void Awake() {}

    public void Start() {
    	_messageBus = MergedServiceProvider.GetService<MessageBus>();
		_messageBus.Subscribe(MessageBus.Topic.BLOCK_DESTROY, this);
		_messageBus.Subscribe(MessageBus.Topic.BLOCKS_MERGE, this);
		_messageBus.Subscribe(MessageBus.Topic.EIGHT_EXPLODE, this);
		_messageBus.Subscribe(MessageBus.Topic.MERGE_CHAIN_END, this);
	}

	public void Destroy() {}

	public void OnEvent(MessageBus.Event anEvent) {
		switch (anEvent.topic) {
			case MessageBus.Topic.BLOCK_DESTROY: {
				var block = (IBlock)anEvent.origin;
				OnBlockDestroy(block.type);
			}
			break;
			case MessageBus.Topic.BLOCKS_MERGE: {
				var blocks = (IList<IBlock>)anEvent.data["blocks"];
				var chainID = (uint)anEvent.data["chainID"];
				OnBlocksMerge(blocks, chainID);
			}
			break;
			case MessageBus.Topic.MERGE_CHAIN_END: {
				var chainID = (uint)anEvent.data["chainID"];
				OnMergeChainEnd(chainID);
			}
			break;
			case MessageBus.Topic.EIGHT_EXPLODE: {
				var explodedBlocks = (IBlock[])anEvent.data["explodedBlocks"];
				OnEightExplode(explodedBlocks);
			}
			break;

		}
	}

	private void OnBlockDestroy(BlockType type) {
		if (type != BlockType.EIGHT) {
			coins += Configuration.DefaultConfiguration.gameplayCoinReward;
		}
	}

	private void OnBlocksMerge(IList<IBlock> mergedBlocks, uint chainID) {
		merges++;
		if (!_chainMerges.ContainsKey(chainID)) {
			_chainMerges.Add(chainID, new List<IBlock[]>());
		}
		// ToArray copies the list, so later changes to the publisher's list do not alter the
		// stored merge.
		_chainMerges[chainID].Add(mergedBlocks.ToArray());

		// The sound follows the merge's position in its chain; the third and any later merge use
		// the same effect.
		switch (_chainMerges[chainID].Count) {
            case 1:
                ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.MERGE);
			    break;
            case 2:
                ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.MERGE_CHAIN_2_1);
                break;
            case 3:
                ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.MERGE_CHAIN_3_1);
                break;
            default:
                ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.MERGE_CHAIN_3_1);
                break;
		}
	}

	private void OnMergeChainEnd(uint chainID) {
		int originalIncreaseScore = 0;
		int chainMultiplier = Configuration.DefaultConfiguration.enableBasicChainMultiplier
			? Configuration.DefaultConfiguration.chainMultiplier
			: 1;

		// Expects at least one recorded merge for this ID; the dictionary indexer throws
		// KeyNotFoundException otherwise.
		var currentChain = _chainMerges[chainID];
		for (int i = 0; i < currentChain.Count; i++) {
			var chain = currentChain[i];
			var type = chain[0].type;
			var count = chain.Length;

			if (!Configuration.DefaultConfiguration.enableBasicChainMultiplier) {
				// Without the basic multiplier this builds a factorial: three merges give 1 x 1 x
				// 2 x 3 = 6, so the chain scores six times its base.
				chainMultiplier *= i + 1;
			}

			originalIncreaseScore += GetBlockScore(type) * count;
		}

		if (Configuration.DefaultConfiguration.enableBasicChainMultiplier) {
			Debug.Log("Merged Chain Count: " + currentChain.Count); 
			// With base points of 30 over two merges and a chainMultiplier of 2, this adds 30 + (2
			// - 1) x 2 x 30 = 90; a single merge adds just its base.
			rawScore += originalIncreaseScore + ((currentChain.Count - 1 )* chainMultiplier * originalIncreaseScore);
		}
		else {
			rawScore += originalIncreaseScore * chainMultiplier;
		}
		
		_chainMerges.Remove(chainID);
	}

	private void OnEightExplode(IBlock[] explodedBlocks) {
		foreach (var block in explodedBlocks) {
			// Adds the enum's underlying integer value for each exploded block.
			rawScore += (int)block.type;
		}
	}

	private int CalculateScore(IList<IBlock> mergedBlocks) {
		var type = mergedBlocks.First().type;
		var count = mergedBlocks.Count;
		return count * (int)type;
	}

	private void PublishScoreUpdate() {
		var messagebusEvent = new MessageBus.Event(MessageBus.Topic.SCORE_UPDATE, this, new Dictionary<string, object>(){
			{"score", _rawScore}
		});
		_messageBus.Publish(messagebusEvent);
	}

	private int GetBlockScore(BlockType blockType) {
		// Looks up configured points by name. SEVEN uses the key M, and types outside ONE to SEVEN
		// map to String.Empty.
		return Configuration.DefaultConfiguration.pieceScore[GetBlockTypeString(blockType)];
	}

	private string GetBlockTypeString(BlockType blockType) {
		switch (blockType) {
			case BlockType.ONE:
				return "One";
			case BlockType.TWO:
				return "Two";
			case BlockType.THREE:
				return "Three";
			case BlockType.FOUR:
				return "Four";
			case BlockType.FIVE:
				return "Five";
			case BlockType.SIX:
				return "Six";
			case BlockType.SEVEN:
				return "M";
		}
		return String.Empty;
	}

}
