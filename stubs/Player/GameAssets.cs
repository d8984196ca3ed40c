// The project's assets as the Unity player would load them: prefabs and ScriptableObjects (blank art), the ones the
// game loads with Resources.Load registered under their paths, the others handed to the scenes' prefab fields.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Player
{
	public static class GameAssets
	{
		public const float CubeSize = 1.6f, Spacing = 0.2f;
		public static readonly Color[] LevelColors = {
			new Color(0.55f, 0.8f, 1f), new Color(0.5f, 0.9f, 0.5f), new Color(1f, 0.9f, 0.3f), new Color(1f, 0.6f, 0.2f),
			new Color(1f, 0.3f, 0.3f), new Color(0.7f, 0.4f, 1f), new Color(0.3f, 0.3f, 0.35f), new Color(0.1f, 0.1f, 0.1f) };

		public static GameObject SaveManagerPrefab, ParsePrefab, PiecePrefab, MultiTrayPiecePrefab, FingerPrefab, MaskRendererPrefab, ShareOverlayPrefab;
		public static PieceGenerator SingleTrayPieceGenerator, ThreePiecePieceGenerator;
		static Sprite _blank;

		/// <summary>A blank placeholder for every sprite the scenes show.</summary>
		public static Sprite Blank { get { return _blank ?? (_blank = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f))); } }

		public static void Build()
		{
			_blank = null;
			var blockData = ScriptableObject.CreateInstance<BlockData>();
			blockData.prefabs = Enumerable.Range(1, 8).Select(t => BlockPrefab((BlockType)t)).ToArray();
			StandIn.RegisterResource("BlockData", blockData);

			var gridBase = Prefab("GridBase");
			Sprite(gridBase, new Color(0.9f, 0.9f, 0.9f));
			StandIn.RegisterResource("GridBase", gridBase);

			StandIn.RegisterResource("BlockAnimationData", BlockAnimations());

			var audio = ScriptableObject.CreateInstance<AudioData>();
			// Unity's AudioClip has no public constructor and is loaded or made with
			// AudioClip.Create; in this stub each effect gets a bare clip that carries only its
			// name.
			audio.info = ((Effect[])Enum.GetValues(typeof(Effect)))
				.Where(e => e != Effect.NONE && e != Effect.NEW_PIECE && e != Effect.MERGE && e != Effect.SILENT)
				.Select(e => new AudioData.AudioInfo { effect = e, clip = new AudioClip { name = e.ToString() } }).ToArray();
			StandIn.RegisterResource("AudioData", audio);

			FingerPrefab = Prefab("Finger");
			FingerPrefab.AddComponent<Finger>();
			Sprite(Child("FingerSprite", FingerPrefab), Color.white);
			StandIn.RegisterResource("Finger", FingerPrefab);

			PiecePrefab = NewPiecePrefab("Piece", false);
			MultiTrayPiecePrefab = NewPiecePrefab("MultiTrayPiece", true);
			StandIn.RegisterResource("TutorialPieceGenerator", TutorialSteps());
			SingleTrayPieceGenerator = NewPieceGenerator(PiecePrefab);
			ThreePiecePieceGenerator = NewPieceGenerator(MultiTrayPiecePrefab);

			SaveManagerPrefab = Prefab("SaveManager");
			SaveManagerPrefab.AddComponent<SaveManager>();
			ParsePrefab = Prefab("ParseInitializer");
			ParsePrefab.AddComponent<ParseManager>();

			MaskRendererPrefab = Prefab("UIMaskRenderer");
			var maskRenderer = MaskRendererPrefab.AddComponent<UIMaskRenderer>();
			maskRenderer.renderCamera = Child("RenderCamera", MaskRendererPrefab).AddComponent<Camera>();
			maskRenderer.container = (RectTransform)Child("Container", MaskRendererPrefab, true).transform;
			maskRenderer.maskSquarePrefab = Prefab("MaskSquare", true);
			maskRenderer.maskSquarePrefab.AddComponent<UnityEngine.UI.Image>();

			ShareOverlayPrefab = Prefab("ShareOverlay", true);
			Child("ScoreText", ShareOverlayPrefab, true).AddComponent<UnityEngine.UI.Text>();
			Child("MergeText", ShareOverlayPrefab, true).AddComponent<UnityEngine.UI.Text>();
		}

		public static GameObject Prefab(string name, bool ui = false)
		{
			return ui ? StandIn.NewPrefab(name, typeof(RectTransform)) : StandIn.NewPrefab(name);
		}

		public static GameObject Child(string name, GameObject parent, bool ui = false)
		{
			var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static SpriteRenderer Sprite(GameObject go, Color color)
		{
			var sr = go.AddComponent<SpriteRenderer>();
			sr.sprite = Blank;
			sr.color = color;
			return sr;
		}

		/// <summary>One block per level: its sprite in the level's colour, the grid element, the EIGHT's explosion and the M's
		/// tap-for-info behaviour.</summary>
		static GameObject BlockPrefab(BlockType type)
		{
			var go = Prefab("Block" + (int)type);
			Sprite(go, LevelColors[(int)type - 1]);
			var element = go.AddComponent<GridSystem.GridElement>();
			var block = go.AddComponent<Block>();
			StandIn.SetField(block, "_type", type);
			if (type == BlockType.SEVEN)
			{
				// On a child a little nearer the camera than the grid cell, so a tap on the M reaches its OnMouseDown.
				var tap = Child("MInfo", go);
				tap.transform.localPosition = new Vector3(0, 0, -0.1f);
				var collider = tap.AddComponent<BoxCollider2D>();
				collider.size = new Vector2(CubeSize, CubeSize);
				var info = tap.AddComponent<MTutorialBehaviour>();
				info.attachedBlock = block;
				info.gridElement = element;
				info.collider = collider;
				info.questionMarkGO = Child("QuestionMark", tap);
			}
			if (type == BlockType.EIGHT) go.AddComponent<ExplosionAction>();
			return go;
		}

		static GameObject NewPiecePrefab(string name, bool multiTray)
		{
			var go = Prefab(name);
			go.AddComponent<BoxCollider2D>().size = new Vector2(2 * (CubeSize + Spacing), CubeSize + Spacing);
			go.AddComponent<InputSystem.Selectable>();
			var piece = multiTray ? go.AddComponent<MultiTrayPiece>() : go.AddComponent<Piece>();
			piece.blockSpacing = (CubeSize + Spacing) / 2;
			if (multiTray)
			{
				var gizmo = Child("RotateGizmos", go);
				Sprite(gizmo, Color.white);
				StandIn.SetField(piece, "RotateGizmos", gizmo);
			}
			return go;
		}

		static PieceGenerator NewPieceGenerator(GameObject piecePrefab)
		{
			var gen = ScriptableObject.CreateInstance<PieceGenerator>();
			gen.name = piecePrefab.name + "Generator";
			gen.piecePrefab = piecePrefab;
			gen.singleWeight = 60;
			gen.doubleWeight = 40;
			int[] weights = { 40, 30, 15, 8, 4, 2, 1 };
			gen.data = weights.Select((w, i) => new PieceGenerator.Data { blockType = (BlockType)(i + 1), weight = w }).ToArray();
			return gen;
		}

		/// <summary>Merge animations for every shape key MergeAction asks for (each with its SEVEN variant), the dot
		/// animations and the explosion: a MergeAnimation whose "Merge" clip ends in the OnAnimationEnd event and returns to
		/// "Idle".</summary>
		static BlockAnimationData BlockAnimations()
		{
			GameObject merge = AnimationPrefab("MergeAnimation", true), seven = AnimationPrefab("SevenMergeAnimation", true),
				dot = AnimationPrefab("DotAnimation", false), explode = AnimationPrefab("ExplodeAnimation", false);
			string[] shapes = { "10", "01", "-10", "0-1", "1020", "1011", "101-1", "0111", "0102", "01-11", "-10-11", "-10-20",
				"-10-1-1", "0-11-1", "0-1-1-1", "0-10-2" };
			var list = shapes.Select(k => new BlockAnimationData.AnimationInfo { key = k, prefab = merge, sevenPrefab = seven }).ToList();
			for (int i = 1; i <= 6; i++)
				list.Add(new BlockAnimationData.AnimationInfo { key = "Dot" + i + (i + 1), prefab = dot, sevenPrefab = dot });
			list.Add(new BlockAnimationData.AnimationInfo { key = "Explode", prefab = explode, sevenPrefab = explode });
			var data = ScriptableObject.CreateInstance<BlockAnimationData>();
			data.animations = list.ToArray();
			return data;
		}

		static GameObject AnimationPrefab(string name, bool endEvent)
		{
			var go = Prefab(name);
			var animator = go.AddComponent<Animator>();
			// Unity's Animator has no defaultState or clipLength and takes both from its
			// controller asset; this stub animator is given its idle state and a 0.3 second clip
			// directly.
			animator.defaultState = "Idle";
			animator.clipLength = 0.3f;
			if (endEvent) animator.runtimeAnimatorController = new RuntimeAnimatorController { name = name, animationClips = new[] {
				new AnimationClip { name = "Merge", length = 0.3f, events = new[] { new AnimationEvent { functionName = "OnAnimationEnd", time = 0.3f } } } } };
			go.AddComponent<MergeAnimation>();
			Sprite(Child("Sprite", go), Color.white);
			return go;
		}

		/// <summary>The scripted first round: two ONEs side by side, a ONE that merges them into a TWO, then a pair of TWOs
		/// to turn upright (tap) and put above it, which merges into a THREE.</summary>
		static TutorialPieceGenerator TutorialSteps()
		{
			var gen = ScriptableObject.CreateInstance<TutorialPieceGenerator>();
			gen.piecePrefab = PiecePrefab;
			gen.steps = new[] {
				TutorialStep(false, Target(BlockType.ONE, 1, 2), Target(BlockType.ONE, 2, 2)),
				TutorialStep(false, Target(BlockType.ONE, 3, 2)),
				TutorialStep(true, Target(BlockType.TWO, 3, 0), Target(BlockType.TWO, 3, 1)) };
			return gen;
		}

		static TutorialPieceGenerator.TutorialStep TutorialStep(bool rotate, params TutorialPieceGenerator.TutorialStep.Description[] blocks)
		{
			return new TutorialPieceGenerator.TutorialStep { data = blocks, enableRotation = rotate, disableDrag = rotate };
		}

		static TutorialPieceGenerator.TutorialStep.Description Target(BlockType type, int x, int y)
		{
			return new TutorialPieceGenerator.TutorialStep.Description { type = type, targetPositionsX = new[] { x }, targetPositionsY = new[] { y } };
		}
	}
}
