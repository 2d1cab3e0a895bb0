/// <summary>
/// Definition of one goal entry, holding its goal, slot, description key, experience and gem
/// rewards, weight and image prefab name.
/// </summary>
public class PlayerGoalData
{
    public string id;
    public PlayerGoal Goal;
    public int Slot;
    public string DescLocKey;
    public Reward ExpReward;
    public Reward GemReward;
    public int Weight;
    public string ImagePrefabName;
}
