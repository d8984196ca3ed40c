/*
 * Checks that the game boots to the main menu and the startup rules of two service registries:
 * ServiceLocator, keyed by Service, and MergedServiceProvider, keyed by type. Probe appends its
 * name and each Awake, Start or Destroy call to a shared list, optionally running a callback, so
 * the tests compare call order. Static registry state is reset before and after each test by
 * ClearServiceLocator or MergedServiceProvider.Destroy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Framework.Services;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void TheGameBootsToTheMainMenu()
		{
			string output = PlayerRun.Run(PlayerRun.NewDataDir(), "screen", "quit");
			Assert.Contains("scene: MainMenu", output);
			Assert.Contains("menu: MainMenu", output);
			Assert.Contains("PlayButton", output);
			Assert.DoesNotContain("Exception", output);
		}

		class Probe : Provider
		{
			public readonly List<string> log;
			readonly string name;
			readonly Action onAwake, onStart;
			public Probe(List<string> log, string name, Action onAwake = null, Action onStart = null)
			{ this.log = log; this.name = name; this.onAwake = onAwake; this.onStart = onStart; }
			public void Awake() { log.Add(name + ".Awake"); if (onAwake != null) onAwake(); }
			public void Start() { log.Add(name + ".Start"); if (onStart != null) onStart(); }
			public void Destroy() { log.Add(name + ".Destroy"); }
		}

		static void ClearServiceLocator()
		{
			var type = typeof(ServiceLocator);
			((System.Collections.IDictionary)type.GetField("serviceDict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			type.GetProperty("isBooted").SetValue(null, false);
		}

		[Fact]
		public void BootAwakesEachServiceAsItIsAddedAndStartsThemAfter()
		{
			ClearServiceLocator();
			var log = new List<string>();
			ServiceLocator.Boot(new Dictionary<Service, Provider>
			{
				{ Service.Challenge, new Probe(log, "a") },
				{ Service.Notification, new Probe(log, "b") },
			});
			// Every Awake runs before any Start, in the order the dictionary lists the services.
			Assert.Equal(new[] { "a.Awake", "b.Awake", "a.Start", "b.Start" }, log);
			Assert.True(ServiceLocator.isBooted);

			// Once booted, a second Boot changes nothing.
			ServiceLocator.Boot(new Dictionary<Service, Provider> { { Service.DB, new Probe(log, "c") } });
			Assert.DoesNotContain("c.Awake", log);
			ClearServiceLocator();
		}

		[Fact]
		public void ABootThatThrowsLeavesTheRegistryUnbootedAndTheNextBootFails()
		{
			ClearServiceLocator();
			var log = new List<string>();
			// An Awake sees only the services added before it: looking up a later one throws.
			Assert.ThrowsAny<Exception>(() => ServiceLocator.Boot(new Dictionary<Service, Provider>
			{
				{ Service.Challenge, new Probe(log, "a", () => ServiceLocator.GetNotification()) },
				{ Service.Notification, new Probe(log, "b") },
			}));
			// The failed boot leaves isBooted false, but Challenge stays registered, so a new Boot
			// adding it again throws.
			Assert.False(ServiceLocator.isBooted);
			var error = Assert.Throws<Exception>(() => ServiceLocator.Boot(new Dictionary<Service, Provider> { { Service.Challenge, new Probe(log, "c") } }));
			Assert.Contains("Service already loaded", error.Message);
			ClearServiceLocator();
		}

		[Fact]
		public void MergedServicesStartOnceBootedAndBindOnlyOnce()
		{
			var log = new List<string>();
			// Clears whatever earlier tests bound.
			MergedServiceProvider.Destroy();
			// Bind awakes the service at once but holds its Start until StartServices.
			MergedServiceProvider.Bind<Probe>(new Probe(log, "a"));
			Assert.Equal(new[] { "a.Awake" }, log);
			MergedServiceProvider.StartServices();
			Assert.Equal(new[] { "a.Awake", "a.Start" }, log);
			// A second instance of a type already bound is refused.
			Assert.Throws<Exception>(() => MergedServiceProvider.Bind<Probe>(new Probe(log, "b")));
			MergedServiceProvider.UnBind<Probe>();
			Assert.Contains("a.Destroy", log);
			Assert.False(MergedServiceProvider.HasService<Probe>());
			// Bound after the boot, a service starts at once.
			MergedServiceProvider.Bind<Probe>(new Probe(log, "b"));
			Assert.Equal("b.Start", log[log.Count - 1]);
			MergedServiceProvider.UnBind<Probe>();
			// Unbinding a type that is not bound throws.
			Assert.Throws<Exception>(() => MergedServiceProvider.UnBind<Probe>());
		}
	}
}
