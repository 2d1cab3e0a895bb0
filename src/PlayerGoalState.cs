/*
 * Holds the live state of one goal. CurrentAmount and CooldownTimer are reactive so changes can be
 * observed, while the target, flags, creation timestamp and crop name are plain fields.
 */
using Big;
using UniRx;

public class PlayerGoalState
{
    public string id;
    public ReactiveProperty<BigDouble> CurrentAmount;
    public BigDouble TargetAmount;
    public ReactiveProperty<float> CooldownTimer;
    public bool ClaimedOrSkipped;
    public bool GoalSeen;

    public long CreatedTimeStamp;
    public string CropName;

    /// <summary>
    /// Each call wraps the given current amount and cooldown in new ReactiveProperty instances, so
    /// subscribers attach to this state's own properties.
    /// </summary>
    public PlayerGoalState(
        string id, BigDouble currentAmount, BigDouble targetAmount, float cooldown,
        bool claimedOrSkipped, bool seen, long timeStamp, string crop)
    {
        this.id = id;
        CurrentAmount = new ReactiveProperty<BigDouble>(currentAmount);
        TargetAmount = targetAmount;
        CooldownTimer = new ReactiveProperty<float>(cooldown);
        ClaimedOrSkipped = claimedOrSkipped;
        GoalSeen = seen;
        CreatedTimeStamp = timeStamp;
        CropName = crop;
    }
}
