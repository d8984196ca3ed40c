/*
 * Builds pieces by instantiating piecePrefab and adding blocks chosen by weighted random draws.
 * singleWeight and doubleWeight decide whether a piece has one or two blocks, and the weights in
 * data pick each block's type from those up to maxUnlockedBlockType or from a given pool. The
 * weights can be replaced from a string-to-int dictionary, stored as JSON in the DB and reloaded
 * in Init. BLOCK_LEVELUP events raise maxUnlockedBlockType. Init must run before Generate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;

public class PieceGenerator : ScriptableObject, MessageBus.Subscriber, IPieceGenerator
{
    public static string IS_FIRST_EXPLODE_TRIGGERED = "is_first_bomb_triggered";
    private const string PARSE_WEIGHTS_DICTIONARY_KEY = "parse_weights_dictionary_v2";
    private const string IS_NEW_PLAYER = "is_new_player";
    /// <summary>
    /// Upper bound for unrestricted draws; OnBlockLevelUp only raises it.
    /// </summary>
    public BlockType maxUnlockedBlockType = BlockType.TWO;
    
	public GameObject piecePrefab;
	public int singleWeight;
	public int doubleWeight;

    [Serializable]
    public struct Data {
        public BlockType blockType;
        public int weight;
    }
	public Data[] data;

    /// <summary>
    /// Keyed by the entry's index in data.
    /// </summary>
    private Dictionary<int, Data> _pieceDescriptionsWithIDs;
	private Dictionary<int, int> _singleDoubleWeights;

	private IBlockGenerator _blockGenerator;
	private MessageBus _messageBus;
    
    protected DynamicWeightChanger sessionWeightChanger;


    public void Init (IBlockGenerator blockGenerator, MessageBus messageBus)
	{
		_blockGenerator = blockGenerator;
		_messageBus = messageBus;

        // Array.IndexOf matches struct values, so two identical Data entries yield the same key
        // and ToDictionary throws.
        _pieceDescriptionsWithIDs = data.ToDictionary(d => Array.IndexOf(data, d), d => d);

		// Keys are block counts, 1 or 2, drawn in Generate.
		_singleDoubleWeights = new Dictionary<int, int>() {
			{ 1, singleWeight },
			{ 2, doubleWeight }
		};

        _messageBus.Subscribe(MessageBus.Topic.BLOCK_LEVELUP, this);

		LoadFromFile();
	}

    private void SetUpDynamicWeight()
    {
        if (ServiceLocator.GetDB().GetInt("game_end_count", 0) == 0)
        {
            ServiceLocator.GetDB().SetBool(IS_NEW_PLAYER, true, true);
        }

        // The initial weight changer is used only for a new player whose first explosion has not
        // yet been triggered.
        var isInitialWeight = !ServiceLocator.GetDB().GetBool(IS_FIRST_EXPLODE_TRIGGERED, false)
            && ServiceLocator.GetDB().GetBool(IS_NEW_PLAYER, false);

        DynamicWeightChanger sessionWeightChanger = (isInitialWeight)? new InitialDynamicWeightChanger()
                        : new DynamicWeightChanger();

        SetSessionWeightChanger(sessionWeightChanger);
    }

    public void SetSessionWeightChanger(DynamicWeightChanger sessionWeightChanger)
    {
        this.sessionWeightChanger = sessionWeightChanger;
    }

    /// <summary>
    /// Needs the keys singlePiece, doublePiece, One to Six and M; a missing key throws
    /// KeyNotFoundException. data must already have at least seven entries, and any beyond the
    /// seventh become default Data.
    /// </summary>
    public void UpdateWithDictionary(Dictionary<string, int> dictionary, bool overwritePreviousValues = true)
    {
        singleWeight = dictionary["singlePiece"];
        doubleWeight = dictionary["doublePiece"];

        Data[] datas = new Data[data.Length];
        datas[0] = new Data();
        datas[0].blockType = BlockType.ONE;
        datas[0].weight = dictionary["One"];

        datas[1] = new Data();
        datas[1].blockType = BlockType.TWO;
        datas[1].weight = dictionary["Two"];

        datas[2] = new Data();
        datas[2].blockType = BlockType.THREE;
        datas[2].weight = dictionary["Three"];

        datas[3] = new Data();
        datas[3].blockType = BlockType.FOUR;
        datas[3].weight = dictionary["Four"];

        datas[4] = new Data();
        datas[4].blockType = BlockType.FIVE;
        datas[4].weight = dictionary["Five"];

        datas[5] = new Data();
        datas[5].blockType = BlockType.SIX;
        datas[5].weight = dictionary["Six"];

        datas[6] = new Data();
        datas[6].blockType = BlockType.SEVEN;
        datas[6].weight = dictionary["M"];
        data = datas;
        // The tables Generate reads are rebuilt, so the new weights take effect at once.
        _pieceDescriptionsWithIDs = data.ToDictionary(d => Array.IndexOf(data, d), d => d);
        _singleDoubleWeights = new Dictionary<int, int>() { { 1, singleWeight }, { 2, doubleWeight } };

        // Loading passes false, so stored values are not rewritten with themselves.
        if (overwritePreviousValues)
        {
            Persist(dictionary);
        }
    }

    private void Persist(Dictionary<string, int> dictionary)
    {
        String jsonString = Json.Serialize(dictionary);
        ServiceLocator.GetDB().SetString(PARSE_WEIGHTS_DICTIONARY_KEY, jsonString, true);
    }

    private void LoadFromFile()
    {
        String jsonString = ServiceLocator.GetDB().GetString(PARSE_WEIGHTS_DICTIONARY_KEY);
        // With nothing stored, the serialized weights stay in use.
        if (jsonString != null)
        {
            Dictionary<String, int> dictionary = Json.Deserialize<Dictionary<String, int>>(jsonString);
            UpdateWithDictionary(dictionary, false);
        }
    }

#region impl MessageSystem.Subscriber

	public void OnEvent(MessageBus.Event anEvent) {
		switch (anEvent.topic) {
            case MessageBus.Topic.BLOCK_LEVELUP:
				IBlock newBlock = (IBlock)anEvent.data["new_block"];
				OnBlockLevelUp(newBlock);
				break;
            default:
				break;
		} 
	}

	private void OnBlockLevelUp(IBlock newBlock) {
		// Only raises the cap; an EIGHT block never becomes the cap.
		if (maxUnlockedBlockType < newBlock.type && newBlock.type != BlockType.EIGHT) {
			maxUnlockedBlockType = newBlock.type;
		}
	}

#endregion

#region impl IPieceGenerator

	public IPiece Generate() {
		// Picks 1 or 2; e.g. singleWeight 3 and doubleWeight 1 give a single block three times in
		// four.
		var typesCountInPiece = GetWeightedRandom(_singleDoubleWeights);

		GameObject instance = Instantiate(piecePrefab);
		Piece piece = instance.GetComponent<Piece>();
        piece.Init(_messageBus);

        var filteredWeights = _pieceDescriptionsWithIDs.Where(pair => pair.Value.blockType <= maxUnlockedBlockType).ToDictionary(pair => pair.Key, pair => pair.Value.weight);
        // Each drawn id is removed, so a two-block piece gets two different entries; if only one
        // type is unlocked, the piece gets one block.
        for (int i = 0; i < typesCountInPiece; i++) {
            if (filteredWeights.Count == 0) {
                break;
            }

            var id = GetWeightedRandom(filteredWeights);
            var blockType = _pieceDescriptionsWithIDs[id].blockType;
            var block = _blockGenerator.Generate(blockType);
            filteredWeights.Remove(id);
            
			piece.AddBlock(block);
		}

		return piece;
	}
	
	public IPiece Generate(IEnumerable<BlockType> typePool, PieceType pieceType, bool ignoreWeights = false) {
        var typesCountInPiece = (pieceType == PieceType.SINGLE) ? 1 : 2;
		// A pool smaller than the block count returns null before anything is instantiated.
		if (typePool != null && typePool.Count() < typesCountInPiece) {
			Debug.LogWarning("Not enough types in pool: " + typePool.Count());
			return null;
		}
        
		GameObject instance = Instantiate(piecePrefab);
		Piece piece = instance.GetComponent<Piece>();
		piece.Init (_messageBus);

        Dictionary<int, int> filteredWeights = null;
        if (typePool != null) {
            // A pool limits types to those listed, ignoring maxUnlockedBlockType.
            filteredWeights = _pieceDescriptionsWithIDs.Where(pair => typePool.Contains(pair.Value.blockType)).ToDictionary(pair => pair.Key, pair => pair.Value.weight);
        }
        else {
            filteredWeights = _pieceDescriptionsWithIDs.Where(pair => pair.Value.blockType <= maxUnlockedBlockType).ToDictionary(pair => pair.Key, pair => pair.Value.weight);
        }

		for (int i = 0; i < typesCountInPiece; i++) {
            if (!ignoreWeights && filteredWeights.Count == 0) {
                break;
            }

            BlockType blockType = BlockType.ONE;
            if (ignoreWeights) {
                // With ignoreWeights, blocks are taken in pool order (the emptiness check above
                // does not apply, so a pair of one type keeps both blocks); typePool must be
                // non-null here.
                blockType = typePool.ToArray()[i];
                filteredWeights.Remove(i);
            }
            else {
                var id = GetWeightedRandom(filteredWeights);
                blockType = _pieceDescriptionsWithIDs[id].blockType;
                filteredWeights.Remove(id);
            }

			IBlock block = _blockGenerator.Generate(blockType);
			piece.AddBlock(block);
		}

		return piece;
	}

	/// <summary>
	/// Example: weights {0:5, 1:3} sum to 8 and Range gives 0..7; 0–4 return key 0 and 5–7 return
	/// key 1. Zero-weight keys are never chosen, and an empty or all-zero table reaches the throw.
	/// </summary>
	private int GetWeightedRandom(Dictionary<int, int> weights) {
		int weightSum = weights.Aggregate(0, (total, pair) => total + pair.Value);
		int randomValue = UnityEngine.Random.Range(0, weightSum);

		foreach (var pair in weights) {
			if (randomValue < pair.Value) {
				return pair.Key;
			}

			randomValue -= pair.Value;
		}

		throw new Exception("Weighted random screwed up.");
	}

#endregion
}
