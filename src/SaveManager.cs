/*
 * Keeps one saved game as a JSON-serialized GameData under a single DB key, with static helpers to
 * check, read, write and delete it. On the first Start in the process, an existing save loads the
 * Game scene. The static flag stops later menu visits from jumping back into a saved game.
 */
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Game.Data;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;

public class SaveManager : MonoBehaviour {
	
	public static bool isInitialized { get; private set; }

	private const string SAVE_GAME_KEY = "gameState";

    private static bool _didCheckSaveGame = false;

	void Awake() {
		DontDestroyOnLoad(gameObject);
		isInitialized = true;
	}

    void Start() {
        if (HasSavedGame() && !_didCheckSaveGame) {
            SceneManager.LoadScene("Game");
        }

        if (!_didCheckSaveGame) {
            _didCheckSaveGame = true;
        }
    }

	public static bool HasSavedGame() {
		return ServiceLocator.GetDB().HasKey(SAVE_GAME_KEY);
	}

	public static GameData GetSavedGameState() {
		var serializedGameState = ServiceLocator.GetDB().GetString(SAVE_GAME_KEY);
		return Json.Deserialize<GameData>(serializedGameState);
	}

	public static void RemoveSavedGame() {
		ServiceLocator.GetDB().Remove(SAVE_GAME_KEY);
	}

	public static void SaveGame(GameData gameData) {
		var serializedGameState = Json.Serialize(gameData);
		ServiceLocator.GetDB().SetString(SAVE_GAME_KEY, serializedGameState);
	}
}
