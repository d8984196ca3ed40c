/*
 * Collects per-game statistics by listening on the message bus and keeps them as counters that
 * SaveState and LoadState copy to and from GameData.analytics. Start subscribes to ten topics once
 * and starts a coroutine that adds frame time to the play duration until GAME_END stops it.
 * OnEvent turns each event into counter changes. Merge events are tallied per chain ID in a
 * private dictionary and become chainCount only when that chain's end event arrives.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataTracker : MonoBehaviour, Provider, ISaveNode, MessageBus.Subscriber {

	/// <summary>
	/// Reports whole seconds rounded up from the accumulated float, so 12.1 seconds reads as 13;
	/// SaveState stores the unrounded value.
	/// </summary>
	public int duration {
		get { return Mathf.CeilToInt(_duration); }
	}

	public int blocksPlaced {
		get;
		private set;
	}

	public int blocksRemoved {
		get;
		private set;
	}

	public int eightsCount {
		get;
		private set;
	}

	public int moveCount {
		get;
		private set;
	}

	public int explodedBlocks {
		get;
		private set;
	}

	public bool didEightExploded {
		get;
		private set;
	}

	public int rotationCount {
		get;
		private set;
	}

	public int usedReplacePieceBooster {
		get;
		private set;
	}

	/// <summary>
	/// This counter and the next two have public setters, and no OnEvent case changes them; apart
	/// from LoadState, they change only through these setters.
	/// </summary>
	public int replacePieceBoosterClick {
		get;
		set;
	}

	public int forcedOnePieceCount {
		get;
		set;
	}

	public int doublePieceCount {
		get;
		set;
	}
	public int piecesPlaced {
		get;
		private set;
	}

	public int chainCount {
		get;
		private set;
	}

	private float _duration;
	private bool _isInitialized;
	private Coroutine _durationCoroutine;
	/// <summary>
	/// Maps a merge chain ID to the number of BLOCKS_MERGE events seen for it; an entry lives from
	/// the first merge of a chain until its MERGE_CHAIN_END.
	/// </summary>
	private Dictionary<uint, uint> _chainCounts = new Dictionary<uint, uint>();


    public void Start() {
        // The flag keeps a second call from subscribing twice, which would count every event
        // twice, and from starting a second duration coroutine.
        if (!_isInitialized) {
            var messageBus = MergedServiceProvider.GetService<MessageBus>();
            messageBus.Subscribe(MessageBus.Topic.BLOCK_PLACE, this);
            messageBus.Subscribe(MessageBus.Topic.BLOCK_DESTROY, this);
            messageBus.Subscribe(MessageBus.Topic.BLOCK_LEVELUP, this);
            messageBus.Subscribe(MessageBus.Topic.PIECE_PLACE, this);
            messageBus.Subscribe(MessageBus.Topic.EIGHT_EXPLODE, this);
            messageBus.Subscribe(MessageBus.Topic.PIECE_ROTATE, this);
            messageBus.Subscribe(MessageBus.Topic.GAME_END, this);
			messageBus.Subscribe(MessageBus.Topic.BOOSTER_PIECE_REPLACE, this);
            messageBus.Subscribe(MessageBus.Topic.BLOCKS_MERGE, this);
            messageBus.Subscribe(MessageBus.Topic.MERGE_CHAIN_END, this);
            _durationCoroutine = StartCoroutine(DurationTracker());
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Runs once per frame until stopped, adding Time.deltaTime; because that is scaled time,
    /// frames with a timeScale of zero add nothing.
    /// </summary>
    IEnumerator DurationTracker() {
        while (true) {
            _duration += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Builds a fresh AnalyticsData from the counters and the raw float duration, assigns it to
    /// gameData.analytics and returns true. The per-chain tallies are not copied.
    /// </summary>
    public bool SaveState(ref GameData gameData) {
        var analyticsData = new AnalyticsData();
        analyticsData.blocksPlaced = blocksPlaced;
        analyticsData.blocksRemoved = blocksRemoved;
        analyticsData.didEightExploded = didEightExploded;
        analyticsData.duration = _duration;
        analyticsData.eightsCount = eightsCount;
        analyticsData.explodedBlocks = explodedBlocks;
        analyticsData.moveCount = moveCount;
        analyticsData.rotationCount = rotationCount;
        analyticsData.usedReplacePieceBooster = usedReplacePieceBooster;
        analyticsData.forcedOnePieceCount = forcedOnePieceCount;
        analyticsData.doublePieceCount = doublePieceCount;
        analyticsData.replacePieceBoosterClick = replacePieceBoosterClick;
        analyticsData.piecesPlaced = piecesPlaced;
        analyticsData.chainCount = chainCount;
        gameData.analytics = analyticsData;
        return true;
    }

    /// <summary>
    /// Overwrites every saved counter and the duration with the stored values and returns true.
    /// </summary>
    public bool LoadState(GameData gameData) {
        var analyticsData = gameData.analytics;
        blocksPlaced = analyticsData.blocksPlaced;
        blocksRemoved = analyticsData.blocksRemoved;
        didEightExploded = analyticsData.didEightExploded;
        _duration = analyticsData.duration;
        eightsCount = analyticsData.eightsCount;
        explodedBlocks = analyticsData.explodedBlocks;
        moveCount = analyticsData.moveCount;
        rotationCount = analyticsData.rotationCount;
        usedReplacePieceBooster = analyticsData.usedReplacePieceBooster;
        forcedOnePieceCount = analyticsData.forcedOnePieceCount;
        doublePieceCount = analyticsData.doublePieceCount;
        replacePieceBoosterClick = analyticsData.replacePieceBoosterClick;
        chainCount = analyticsData.chainCount;
        piecesPlaced = analyticsData.piecesPlaced;
        return true;
    }

    public void OnEvent(MessageBus.Event anEvent) {
        switch (anEvent.topic) {
            case MessageBus.Topic.BLOCK_PLACE: {
                    blocksPlaced++;
                }
                break;
            case MessageBus.Topic.BLOCK_DESTROY: {
                    blocksRemoved++;
                }
                break;
            case MessageBus.Topic.BLOCK_LEVELUP: {
                    var block = (IBlock)anEvent.data["new_block"];
                    if (block.type == BlockType.EIGHT) {
                        eightsCount++;
                    }
                }
                break;
            case MessageBus.Topic.PIECE_PLACE: {
                    moveCount++;
                    piecesPlaced++;
                }
                break;
            case MessageBus.Topic.EIGHT_EXPLODE: {
                // The flag only ever goes from false to true, recording that at least one eight
                // exploded in this game.
                if (!didEightExploded) {
                    didEightExploded = true;
                }

                // The exploded count moves from blocksRemoved to explodedBlocks: with 3 blocks,
                // blocksRemoved 10 becomes 7 and explodedBlocks 0 becomes 3.
                var blocks = anEvent.data["explodedBlocks"] as IBlock[];
                blocksRemoved -= blocks.Length;
                explodedBlocks += blocks.Length;
                }
                break;
            case MessageBus.Topic.PIECE_ROTATE: {
                    rotationCount++;
                }
                break;
            case MessageBus.Topic.BOOSTER_PIECE_REPLACE: {
                usedReplacePieceBooster++;
                }
                break;
            case MessageBus.Topic.GAME_END: {
                    // Ends the duration coroutine so time after the game ends is not counted.
                    StopCoroutine(_durationCoroutine);
				}
                break;
            case MessageBus.Topic.BLOCKS_MERGE: {
                    var chainID = (uint)anEvent.data["chainID"];
                    // The first merge of a chain creates its entry at zero so the increment below
                    // always finds a key.
                    if (!_chainCounts.ContainsKey(chainID)) {
                        _chainCounts.Add(chainID, 0);
                    }
                    _chainCounts[chainID]++;
                }
                break;
            case MessageBus.Topic.MERGE_CHAIN_END: {
                    var chainID = (uint)anEvent.data["chainID"];
                    if (!_chainCounts.ContainsKey(chainID)) {
                        // An end event for a chain with no recorded merges leaves the switch
                        // without changing anything.
                        break;
                    }

                    // Only chains with two or more merges count: a chain with 2 merges adds one to
                    // chainCount, and a single-merge chain adds nothing. Either way its entry is
                    // removed.
                    if (_chainCounts[chainID] > 1) {
                        chainCount++;
                    }
                    _chainCounts.Remove(chainID);
                }
                break;
        }
    }

    public void Awake() {}
    public void Destroy() {}

}
