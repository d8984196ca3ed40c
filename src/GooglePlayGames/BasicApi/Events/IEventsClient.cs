using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Manage events that have been defined for your game.
    ///
    /// <para> Events keep track of the number of times
    /// a player has done something in your
    /// game. Events can be created from the Developer
    /// Console and an Event ID will be generated.
    /// The Event ID corresponds to an action or sequence
    /// of actions you want to track for your game.
    /// </para>
    /// <para>
    /// For example, you can create an event called
    /// “Defeat the Evil Wizard” and increment the event counter
    /// every time one of your players kills the wizard.
    /// </para>
    /// <para>
    /// Note that this class tags all of its outgoing calls
    /// with the appropriate game's
    /// context. That context is set at sign-in time, and therefore it
    /// is imperative that the game developer call
    /// <see cref="GooglePlayGames.BasicApi.IPlayGamesClient.Authenticate"/>
    /// before attempting to use this service, otherwise
    /// all calls will fail with a
    /// <see cref="CommonStatusCodes.DeveloperError"/>.
    /// </para>
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Load all events for the currently signed-in player.
        /// </summary>
        /// <param name="source">The source to look for events at</param>
        /// <param name="callback">Callback which will be invoked with the operation's
        /// response code and the list of events that were
        /// loaded (which may be empty, but never <c>null</c>).</param>
        void FetchAllEvents(DataSource source,
            System.Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Loads an event for the currently-signed in player.
        /// </summary>
        /// <param name="source">The source to look for the event at.</param>
        /// <param name="eventId">The ID of the event.</param>
        /// <param name="callback">The callback.</param>
        void FetchEvent(DataSource source, string eventId, System.Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the event if it is incremental, otherwise this will
        /// result in a NOOP except in debug builds in which an exception
        /// will be thrown.
        /// </summary>
        /// <param name="eventId">Event id.</param>
        /// <param name="stepsToIncrement">The number of steps to increment by.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
