/*
 * Builds and schedules a batch of local phone notifications meant to bring the player back.
 * Initialize loads the message table and clears anything already scheduled. SetLocalNotifications
 * clears again and, if the player opted in, asks generateLocalNotifications for one randomly
 * chosen message per entry in messageTimings, plus an optional rain-finished message. For each
 * timing, generateLocalNotifications projects the player's gold, unlockable plots, affordable
 * upgrades and harvest outcome into shared fields, and createDayRetainedMessage reads those fields
 * to decide which message types qualify. Notification ids are list positions, and cancellation
 * sweeps ids 0 to MAX_NOTIFICATIONS - 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Area730.Notifications;
using Big;
using Zenject;
using UnityEngine;

public class NotificationService : IInitializable {
   
    /// <summary>
    /// Upper bound on scheduled notifications; it both caps the list in SetLocalNotifications and
    /// sets how many ids the cancel sweep clears, so the two stay in step.
    /// </summary>
    private const int MAX_NOTIFICATIONS = 30;

    [Inject]
    GameService          game;
    [Inject]
    FacebookService      FBService;
    [Inject]
    BoosterTexts         boosterTexts;
    [Inject]
    LocalizationService  loc;
    [Inject]
    AnalyticsService     analytics;
    [Inject]
    TimeService          timeService;

    /// <summary>
    /// Delays in hours, one candidate message per entry; filled by parseTimings during Initialize.
    /// </summary>
    private List<int> messageTimings;

    /// <summary>
    /// Rows of the notification table; createDayRetainedMessage and createRainDoneMessage filter
    /// these by type.
    /// </summary>
    public List<LocalNotificationItem> Items;
    /// <summary>
    /// These fields hold the projected state for one timing at a time: the
    /// generateLocalNotifications loop writes them and createDayRetainedMessage reads them, so each
    /// value reflects the timing currently being processed.
    /// </summary>
    private List<string>               friends;
    private string                     nameOfNextUpgrade;
    private BigDouble                  goldAvailable;
    private int                        numberOfPlotsCanUnlock;
    private int                        numberOfUpgradesPossible;
    private bool                       harvestReady;
    private BigDouble                  numberOfSeedsPossible;
    private BigDouble                  productionBonusPossible;

    /// <summary>
    /// Names must match the first table column exactly, since parseLocalNotifications uses
    /// Enum.Parse on it; weather is only used for the rain message and is skipped by the day
    /// messages.
    /// </summary>
    public enum MessageType {
        generic,
        goldAmount,
        numberOfPlots,
        friendAction,
        numberOfupgrades,
        nameOfUpgradeName,
        harvestingSeeds,
        harvestingBonus,
        weather
    };

    public void Initialize()
    {
        Debuggable.debug(this, "Initialising NotificationService.");
   
        // Items must be loaded before any generation; an unknown type name in the table makes
        // Enum.Parse throw here.
        Items = parseLocalNotifications();

        messageTimings = parseTimings();
        // Clears anything scheduled earlier so stale notifications don't fire while the game is
        // running.
        CancelLocalNotifications();
    }

    private static List<LocalNotificationItem> parseLocalNotifications() {
        // Skip(1) drops the header row; column 0 is the MessageType name and column 1 the
        // localization key.
        var lines = TSVParser.parser.parseResource("localnotifications").Skip(1);
        var items =
            lines.Select(
                    line =>
                        new LocalNotificationItem((MessageType)Enum.Parse(typeof(MessageType), line[0]),
                            line[1]))
                .ToList();
        
        return items;
    }

    private List<int> parseTimings() {
        // Eleven delays, from 24 hours (one day) to 2160 hours (90 days), so at most eleven day
        // messages plus one rain message, below MAX_NOTIFICATIONS.
        return new List<int>()
        {
            24,
            48,
            72,
            96,
            120,
            144,
            168,
            336,
            720,
            1440,
            2160
        };
    }

    public void SetLocalNotifications() {
		// Cancelling first, even when the player has opted out, means switching notifications off
		// also removes the ones already scheduled.
		CancelLocalNotifications();

        if (game.Player.NotificationDecision.Value)
        {
            List<Message> localNotifications = generateLocalNotifications();

            // The index doubles as the notification id, so more than MAX_NOTIFICATIONS entries
            // would get ids the cancel sweep never clears.
            if (localNotifications.Count() > MAX_NOTIFICATIONS)
            {
                throw new SystemException("Too many notifications");
            }

            // Pairs each message with its position i, used as the notification id; for example,
            // the third message is scheduled with id 2.
            foreach (var message in localNotifications.Select((t, i) => new {message = t, i}))
            {
                var notification = new NotificationBuilder(
                    message.i,
                    "Farm Away!",
                    message.message.text
                );
                notification.setSmallIcon("notification_small")
                    .setLargeIcon("notification_large")
                    .setTicker(message.message.text)
                    .setDelay(message.message.delay)
                    ;

                AndroidNotifications.scheduleNotification(notification.build());
            }
            Debuggable.debug(this, localNotifications.Count() + " notifications set");
        }
    }

    public void CancelLocalNotifications() {
        CancelAllAndroidLocalNotifications();
    }

    /// <summary>
    /// Returns an empty list on any exception, after trying to report it to analytics, so
    /// SetLocalNotifications then schedules nothing.
    /// </summary>
    private List<Message> generateLocalNotifications() {

        try {
            // Friend names come from two sources: in-game friend farmers and, when the service
            // returns a list, the first names of friends playing; entries without first_name are
            // skipped.
            friends = new List<string>();
            foreach (var friend in game.Player.FriendFarmers)
            {
                friends.Add(friend.Value.Name);
            }

            var friendsPlayingGame = FBService.GetFriendsPlayingGame();
            if (friendsPlayingGame != null) {
                foreach (Dictionary<string, object> friend in friendsPlayingGame) {
                    if (friend.ContainsKey("first_name")) {
                        friends.Add((string) friend["first_name"]);
                    }
                }
            }

            // Lookup of owned upgrade ids; duplicate ids would make ToDictionary throw, which the
            // catch turns into an empty list.
            var ownedIds = game.Player.CashUpgradeItems.ToDictionary(i => i.id, i => i);
            // The next upgrade is the first level, in list order, that the player does not own.
            var nextUpgrade = game.CashUpgrades.levels.Find(l => !ownedIds.ContainsKey(l.id));

            nameOfNextUpgrade = boosterTexts.getTitle(nextUpgrade);

            List <Message> messages = new List<Message>();

            foreach (var time in messageTimings) {

                var delay = TimeSpan.FromHours(time);
                // Gold and lifetime earnings restart from the current values on every iteration,
                // so each timing projects from now rather than adding onto the previous timing.
                goldAvailable = BigDouble.create(game.Player.Money.Value.numerator, game.Player.Money.Value.exponent);

                BigDouble numCashEarned = BigDouble.create(game.Player.GenerationLifeTimeEarnings.Value.numerator,
                                                              game.Player.GenerationLifeTimeEarnings.Value.exponent);

                DateTime now = timeService.NowUTC();
                DateTime then = now.AddHours(time);
                // then is now plus time hours, so timeLapsed is roughly that many hours; for
                // example, 24 gives about 86400 seconds to the away-gold calculation.
                TimeSpan timeLapsed = new TimeSpan(then.Ticks - timeService.NowTicks());
                var secondsSpent = (float) timeLapsed.TotalSeconds;
                var goldEarned = game.calculateGoldGainedWhileAway(secondsSpent);

                goldAvailable += goldEarned;
                numCashEarned += goldEarned;

                // Counts locked plots whose price is strictly below the projected gold; the
                // upgrade count below uses <=, so a price equal to the gold counts for an upgrade
                // but not for a plot.
                var locked = from l in game.Plots
                    where
                        l.Value.GetComponent<PlotManager>().State.Locked.Value &&
                        l.Value.GetComponent<PlotManager>().StackPrice.Value < goldAvailable
                    select l;
                numberOfPlotsCanUnlock = locked.Count();

                var possibleUpgrades = from l in game.CashUpgrades.levels where !ownedIds.ContainsKey(l.id) && l.price <= goldAvailable select l;
                numberOfUpgradesPossible = possibleUpgrades.Count();

                // Seeds are computed from projected lifetime earnings; harvestReady needs both
                // more seeds than the player now holds and at least six unlocked plots.
                numberOfSeedsPossible = game.calculateNewPrestigePoints(numCashEarned);
                harvestReady = false;

                if (numberOfSeedsPossible > game.Player.PrestigePoints.Value) {
                    if (game.UnlockedPlots.Count() >= 6) {
                        harvestReady = true;
                    }
                }

                // The multiplier minus one is the extra bonus; for example, a multiplier of 1.5
                // shows 0.5.
                productionBonusPossible = game.PrestigeMultiplier(numberOfSeedsPossible) - 1 ;

                // Must run after all the fields above are set for this timing; a null result,
                // meaning no message qualified, is dropped.
                Message m = createDayRetainedMessage(delay);
                if (m!=null) {messages.Add(m);}

            }

            // While rain is on, one weather message is scheduled 30 seconds before the rain timer
            // ends; for example, a 120-second timer gives a 90-second delay.
            if (game.RainEventOn.Value) {
                TimeSpan rainTime = TimeSpan.FromSeconds(game.Player.RainTimer.Value);
                Message message = createRainDoneMessage(rainTime - TimeSpan.FromSeconds(30));
                if (message != null) {messages.Add(message);}

            }

            return messages;
        } catch (Exception e) {
            try {
                analytics.trackEvent("exception", new Dictionary<string, string>() {
                    {"class", "NotificationService"},
                    {"method", "generateLocalNotifications"},
                    {"line", string.Empty + new System.Diagnostics.StackTrace(e, true).GetFrame(0).GetFileLineNumber()}
                });
            } catch (Exception inner_exc)
            {
                // A failure while reporting is only logged, so the method still returns an empty
                // list.
                Debuggable.debug(this, "Tried to send event to omniata, no success.", inner_exc);
            }
        }

        return new List<Message>();

    }

    /// <summary>
    /// Picks one weather message at random from all table rows of that type; returns null and logs
    /// if the table has none.
    /// </summary>
    private Message createRainDoneMessage(TimeSpan time)
    {
        List<Message> messages = new List<Message>();

        foreach (var note in Items)
        {
            if (note.type == MessageType.weather) 
            {
                messages.Add(new Message(time, MessageType.weather, loc.Text(note.locKey)));
            }


        }

        Message message = null;

        if (messages.Count > 0) {
            // Random.Range with int arguments excludes the upper bound, so pick is always a valid
            // index.
            int pick = UnityEngine.Random.Range(0, messages.Count); 
            message = messages[pick];
        }
        else{
            Debug.Log("Failed to generate any notifications for rain done");
        }

        return message;
    }

/// <summary>
/// Gathers every table row whose type qualifies under the state fields set for the current timing,
/// then returns one at random, or null if none qualify; generic rows always qualify.
/// </summary>
private Message createDayRetainedMessage(TimeSpan time)
	{
         List<Message> messages = new List<Message>();

         foreach (var note in Items) {
             switch (note.type) {

                 case MessageType.generic:
                     messages.Add(new Message(time, note.type, loc.Text(note.locKey)));
                     break;

                 case MessageType.goldAmount:
                     // The goldAmount, numberOfPlots and numberOfupgrades rows qualify only when
                     // their amount or count is positive, and that value is formatted into the
                     // localized text.
                     if (goldAvailable > 0)
                     {
                         messages.Add(new Message(time, note.type,
                             loc.Text(note.locKey, BigString.ToString(goldAvailable, 2))));
                     }
                     break;

                 case MessageType.numberOfPlots :
                     if (numberOfPlotsCanUnlock > 0)
                     {
                         messages.Add(new Message(time, note.type,
                             loc.Text(note.locKey, numberOfPlotsCanUnlock.ToString())));
                     }
                     break;

                 case MessageType.friendAction :
                     // A random friend name is drawn separately for each friendAction row.
                     if (friends.Count() > 0)
                     {
                         messages.Add(new Message(time, note.type,
                             loc.Text(note.locKey, friends[UnityEngine.Random.Range(0, friends.Count())])));
                     }
                     break;

                 case MessageType.numberOfupgrades :
                     if (numberOfUpgradesPossible > 0)
                     {
                         messages.Add(new Message(time, note.type,
                             loc.Text(note.locKey, numberOfUpgradesPossible.ToString())));
                     }
                     break;

                 case MessageType.nameOfUpgradeName :
                     // Shows the next unowned upgrade's title, but qualifies on having any
                     // affordable upgrade, not on that specific upgrade being affordable.
                     if (numberOfUpgradesPossible > 0)
                     {
                         messages.Add(new Message(time, note.type, loc.Text(note.locKey, nameOfNextUpgrade)));
                     }
                     break;

                 case MessageType.harvestingSeeds:
                     // Both harvest rows depend on harvestReady; the seed count uses two-decimal
                     // formatting while the bonus uses the default ToString.
                     if (harvestReady)
                     {
                         messages.Add(new Message(time, note.type, loc.Text(note.locKey, BigString.ToString(numberOfSeedsPossible,2) )));
                     }

                     break;

                 case MessageType.harvestingBonus :
                     if (harvestReady) {
                         messages.Add(new Message(time, note.type, loc.Text(note.locKey, productionBonusPossible.ToString())));
                     }
                     break;

                 // Weather rows belong to createRainDoneMessage and never become day messages.
                 case MessageType.weather :
                     break;

                 default:
                     Debug.Log("Localnotification type not recognised: " + note.type);
                     break;
             }
         }
         
         Message message = null;

         if (messages.Count > 0)
         {
             int pick = UnityEngine.Random.Range(0, messages.Count); 
             message = messages[pick];
         }
         else
         {
             Debug.Log("Failed to generate any notifications for time: " + time.ToString());
         }

         return message;

    }

    public void RequestPermissionForNotifications() {
	}

    /// <summary>
    /// Clears all shown notifications, then cancels ids 0 to 29, covering every id
    /// SetLocalNotifications can assign.
    /// </summary>
    private void CancelAllAndroidLocalNotifications()
    {
        AndroidNotifications.clearAll();
        Enumerable.Range(0,MAX_NOTIFICATIONS).ToList().ForEach(idx => AndroidNotifications.cancelNotification(idx));
        Debuggable.debug(this, MAX_NOTIFICATIONS + " notifications unscheduled");
    }
}

/// <summary>
/// One table row: a message type and the localization key for its text.
/// </summary>
public class LocalNotificationItem
{
    public NotificationService.MessageType type;
    public string locKey;

    public LocalNotificationItem(NotificationService.MessageType type, string localizedStringKey) {
        this.type = type;
        this.locKey = localizedStringKey;
    }
}

/// <summary>
/// A candidate notification: its delay from scheduling time, its type and the localized text shown.
/// </summary>
public class Message
{
    public TimeSpan delay;
    public NotificationService.MessageType type;
    public string text;

    public Message(TimeSpan delay, NotificationService.MessageType type, string text) {
        this.delay = delay;
        this.type = type;
        this.text = text;
    }

}
