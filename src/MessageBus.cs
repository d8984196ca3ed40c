/*
 * Synchronous publish/subscribe hub: each Topic owns a subscriber list, and Publish calls OnEvent
 * on every subscriber of the event's topic, in subscription order, on the caller's thread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Framework.Services;

public class MessageBus : Provider
{
	private readonly Dictionary<Topic, List<Subscriber>> subscribers;

	public MessageBus()
	{
		this.subscribers = new Dictionary<Topic, List<Subscriber>>();

		// Pre-filling a list for every Topic lets Subscribe, Unsubscribe and Publish index the
		// dictionary with no missing-key check.
		foreach(Topic topic in (Topic[])Enum.GetValues(typeof(Topic)))
		{
			subscribers.Add(topic, new List<Subscriber>());
		}
	}

	public enum Topic {
		BLOCK_PLACE,
		BLOCK_DESTROY,
		BLOCK_LEVELUP,
		BLOCKS_MERGE,
		EIGHT_EXPLODE,
		PIECE_DROP,
		PIECE_PLACE,
		PIECE_SPAWN,
		PIECE_ROTATE,
		MERGE_CHAIN_END,
		BOOSTER_PIECE_REPLACE,
		TUTORIAL_END,
		SCORE_UPDATE,
		GAME_END,
		GAME_PAUSE,
		GAME_RESTART,
		GAME_GO_HOME,
		M_TUTORIAL_CLICK,
		UPDATE_DYNAMIC_WEIGHTS,
	};

	public class Event {
		public Topic topic;

		public System.Object origin;

		/// <summary>
		/// Optional named payload; null when the publisher passes none.
		/// </summary>
		public IDictionary<string, System.Object> data;
		
		public Event(Topic topic, System.Object origin = null, IDictionary<string, System.Object> data = null)
		{
			this.topic = topic;
			this.origin = origin;
			this.data = data;
		}
	}
	public interface Subscriber {
		void OnEvent(Event anEvent);
	}

	public void Subscribe(Topic topic, Subscriber subscriber)
	{
		// Duplicates are kept, so subscribing twice gives two calls per event, and one Unsubscribe
		// removes only one entry.
		this.subscribers[topic].Add(subscriber);
	}

	public void Unsubscribe(Topic topic, Subscriber subscriber)
	{
		this.subscribers[topic].Remove(subscriber);
	}

	public void Publish(Event anEvent)
	{
		// Iterating a copy lets a subscriber subscribe or unsubscribe inside OnEvent without
		// breaking the loop; such changes take effect from the next Publish.
		foreach(Subscriber subscriber in new List<Subscriber>(subscribers[anEvent.topic]))
		{
			subscriber.OnEvent(anEvent);
		}
	}

	public void Awake() { }

	public void Start() { }

	public void Destroy() { }
}
