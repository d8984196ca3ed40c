/*
 * Tests the settings menu, language choice, sound effects and reminder notifications. Most tests
 * script a separate game run through PlayerRun.Run and search its output, split by Parts at each
 * "scene: " marker so that each assertion checks one screen's slice. Two runs on the same data
 * directory check that a choice survives a restart. The last two tests work in process: one ends
 * the services of an InProcessGame, and the other puts a FakeSettings into ServiceLocator's
 * private dictionary by reflection, then removes it in finally so no entry leaks into later tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SettingsTests
	{
		/// <summary>Standard output cut at each `screen` print: part i is the i-th screen and what was printed after it (the log,
		/// standard error, comes after all of standard output).</summary>
		static string[] Parts(string output) { return output.Split("scene: "); }

		[Fact]
		public void SettingsMenuTogglesSoundAndNotificationsOpensLinksAndAboutUsAndKeepsTheChoices()
		{
			string dir = PlayerRun.NewDataDir();
			string output = PlayerRun.Run(dir, "press SettingsButton", "screen", "press SoundButton", "press NotificationButton", "screen",
				"press ContactButton", "press FacebookButton", "press TwitterButton", "press AboutUsButton", "screen", "back", "screen", "quit");
			var parts = Parts(output);
			// parts[0] is what was printed before the first screen, so parts[1] is the Settings
			// menu as it opens and parts[2] holds the toggled state plus the link presses logged
			// after it.
			Assert.Contains("SoundButton[on] NotificationButton[on]", parts[1]);
			Assert.Contains("SoundButton[off] NotificationButton[off]", parts[2]);
			Assert.Contains("OpenURL: mailto:support@", parts[2]);
			Assert.Contains("OpenURL: https://www.facebook.com/", parts[2]);
			Assert.Contains("OpenURL: https://twitter.com/", parts[2]);
			Assert.Contains("menu: MainMenu > Settings > AboutUs", parts[3]);
			// The trailing newline makes the match end at Settings, so a path still showing ">
			// AboutUs" fails it.
			Assert.Contains("menu: MainMenu > Settings\n", parts[4]);   // back closes About us
			Assert.DoesNotContain("Exception", output);

			// A second run on the same directory reads back the stored toggles.
			output = PlayerRun.Run(dir, "press SettingsButton", "screen", "quit");
			Assert.Contains("SoundButton[off] NotificationButton[off]", output);
		}

		[Fact]
		public void TheDeviceLanguageComesFirstAndTheChosenOneChangesTheTextsAndIsKept()
		{
			string dir = PlayerRun.NewDataDir();
			// The run is told the device language is French, and nothing has been chosen yet.
			var french = new Dictionary<string, string> { { "GAME_SYSTEM_LANGUAGE", "French" } };
			var parts = Parts(PlayerRun.Run(dir, new[] { "press SettingsButton", "screen", "press LanguageButton", "screen",
				"press Language_DE", "press SettingsButton", "screen", "quit" }, french));
			Assert.Contains("Title: Paramètres", parts[1]);
			Assert.Contains("buttons: CloseButton Language_DE Language_EN Language_ES Language_FR Language_IT Language_PT_BR Language_RU Language_TR", parts[2]);
			Assert.Contains("Title: Einstellungen", parts[3]);

			// French is still the device language here, so the German title shows that the stored
			// choice wins over it.
			Assert.Contains("Title: Einstellungen", PlayerRun.Run(dir, new[] { "press SettingsButton", "screen", "quit" }, french));
		}

		[Fact]
		public void EffectsPlayAsTheGameAsksAndNothingPlaysWithSoundOff()
		{
			// parts[0] collects everything logged before the first screen, including the click,
			// move and merge sounds.
			var parts = Parts(PlayerRun.Run(PlayerRun.NewDataDir(), "press PlayButton", "place 1 2", "place 3 2", "screen",
				"press PauseButton", "press SoundButton", "screen", "press ResumeButton", "tap", "screen", "quit"));
			Assert.Contains("sound: CLICK", parts[0]);
			Assert.Contains("sound: MOVE_SUCCESS", parts[0]);
			Assert.Contains("sound: MERGE", parts[0]);           // one of the merge sounds, picked at random
			Assert.Contains("SoundButton[off]", parts[2]);
			Assert.Contains("rot 90", parts[3]);                  // the tap turned the pair, silently
			// Both slices follow the mute: the paused screen, then the resume and the tap up to
			// the last screen.
			Assert.DoesNotContain("sound:", parts[2] + parts[3]);
		}

		[Fact]
		public void RemindersAreScheduledInTheBackgroundCancelledOnReturnAndNotWhileOff()
		{
			string output = PlayerRun.Run(PlayerRun.NewDataDir(), "press VideoRewardButton", "press WatchButton", "pause", "resume",
				"press SettingsButton", "press NotificationButton", "pause", "quit");
			// Everything before this log line is checked for scheduling and cancelling, everything
			// after it (including the second pause) for no scheduling; if the line were missing,
			// IndexOf gives -1 and Substring throws.
			int off = output.IndexOf("button: notification, state: false");
			Assert.Contains("Scheduled #1 ", output.Substring(0, off));
			Assert.Contains("Scheduled #7 ", output.Substring(0, off));
			Assert.Contains("Scheduled #1999 ", output.Substring(0, off));   // the double-coins reward's reminder
			Assert.Contains("Cancelled #1\n", output.Substring(0, off));
			Assert.Contains("Cancelled #7\n", output.Substring(0, off));
			Assert.DoesNotContain("Scheduled", output.Substring(off));
		}

		[Fact]
		public void WithNotificationsOffNoRemindersAreScheduledWhenTheServicesEnd()
		{
			using (var game = new InProcessGame())
			{
				game.Run("press SettingsButton", "press NotificationButton");
				// Only log text written after this length is checked, so the earlier run's output
				// can't match.
				int mark = game.Log.ToString().Length;
				ServiceLocator.Destroy();
				Assert.DoesNotContain("Scheduled #", game.Log.ToString().Substring(mark));
			}
		}

		/// <summary>
		/// Records only the LANGUAGE value written through SetSetting; every getter throws, so any
		/// read of a setting during the test fails it.
		/// </summary>
		class FakeSettings : Settings
		{
			public object language;
			public void Awake() { }
			public void Start() { }
			public void Destroy() { }
			public void AddSettingsListener(SettingsType type, Action listener) { }
			public void RemoveSettingsListener(SettingsType type, Action listener) { }
			public void SetSetting(SettingsType type, object value) { if (type == SettingsType.LANGUAGE) language = value; }
			public T GetSettingEnum<T>(SettingsType type) { throw new NotSupportedException(); }
			public int GetSettingInt(SettingsType type) { throw new NotSupportedException(); }
			public bool GetSettingBool(SettingsType type) { throw new NotSupportedException(); }
		}

		[Fact]
		public void ALanguageNotAvailableIsRefusedAndAMissingKeyFallsBack()
		{
			// The private static dictionary is written directly, so the provider finds this fake
			// as the Settings service.
			var services = (IDictionary)typeof(ServiceLocator).GetField("serviceDict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			var settings = new FakeSettings();
			services[Service.Settings] = settings;
			try
			{
				StandIn.Reset();
				// In the C# source "\\n" puts a backslash and an n in the text, which the provider
				// turns into a real line break (checked below as "Ton\nan").
				StandIn.RegisterResource("Localization/DE", new TextAsset("# title\nSETTINGS ## Einstellungen\nsounds_on ## Ton\\nan\n"));
				// The provider type is looked up by name in LocalizedText's assembly and built
				// with DE as its only available language.
				var provider = (Localization)Activator.CreateInstance(typeof(LocalizedText).Assembly.GetType("LocalizationProvider"),
					new[] { Language.DE }, typeof(LocalizationKeys));
				// EN is not in the list: it is refused, the active language stays NONE, nothing is
				// saved and GetString returns the given default.
				provider.ChangeLanguage(Language.EN);
				Assert.Equal(Language.NONE, provider.activeLanguage);
				Assert.Null(settings.language);
				Assert.Equal("Settings", provider.GetString(LocalizationKeys.SETTINGS, "Settings"));

				provider.ChangeLanguage(Language.DE);
				Assert.Equal(Language.DE, settings.language);
				Assert.Equal("Einstellungen", provider.GetString(LocalizationKeys.SETTINGS));
				Assert.Equal("Ton\nan", provider.GetString(LocalizationKeys.SOUNDS_ON));
				Assert.Equal("Off", provider.GetString(LocalizationKeys.SOUNDS_OFF, "Off"));
				// A key missing from the text with no default gives null.
				Assert.Null(provider.GetString(LocalizationKeys.SOUNDS_OFF));
			}
			finally
			{
				services.Remove(Service.Settings);
				StandIn.Reset();
			}
		}
	}
}
