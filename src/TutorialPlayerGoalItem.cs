/*
 * Holds one tutorial goal: its type, an optional requirement and plot name, and a localized
 * description built once in the constructor. The description comes from a switch on the goal type,
 * which picks a localization key and, for some types, formats the requirement into the text.
 */
using Big;

public class TutorialPlayerGoalItem
{
	public string plotName;

	public TutorialPlayerGoalItem(LocalizationService loc, GoalType type, BigDouble requirement = null, string plotName = null)
	{
		this.type = type;
		this.requirement = requirement;
		this.plotName = plotName;
		// The switch reads type, requirement and plot name from this item, so those three
		// assignments must come first.
		this.description = this.CreateDescription(loc, this, string.Empty);
	}

	private string CreateDescription(LocalizationService loc, TutorialPlayerGoalItem item, string text)
	{
		switch (item.type)
		{
		case GoalType.unlock:
			// Only these two plot names get text; any other unlock goal, a null plot name
			// included, keeps the empty string passed in.
			if (item.plotName == "Carrots")
			{
				text = loc.Text("tutorial.goal.01", new object[0]);
			}
			else if (item.plotName == "Cows")
			{
				text = loc.Text("tutorial.goal.02", new object[0]);
			}
			break;
		case GoalType.collectCoins:
			// Requirements up to 1000 print as plain integers, e.g. 500 gives "500"; larger ones
			// go through BigString.ToString with 2 as its argument.
			text = loc.Text("tutorial.goal.03", new object[]
			{
				item.requirement <= 1000L ? item.requirement.ToInt().ToString() : BigString.ToString(item.requirement, 2)
			});
			break;
		case GoalType.collectCoins2:
			text = loc.Text("tutorial.goal.032", new object[]
			{
				item.requirement <= 1000L ? item.requirement.ToInt().ToString() : BigString.ToString(item.requirement, 2)
			});
			break;
		case GoalType.plantCarrots:
			// Uses BigDouble's own ToString, so this goal type needs a non-null requirement.
			text = loc.Text("tutorial.goal.04", new object[]
			{
				item.requirement.ToString()
			});
			break;
		case GoalType.automateCarrots:
			text = loc.Text("tutorial.goal.05", new object[0]);
			break;
		case GoalType.harvest:
			text = loc.Text("tutorial.goal.06", new object[0]);
			break;
		case GoalType.cloudOpened:
			text = loc.Text("tutorial.goal.07", new object[0]);
			break;
		case GoalType.sunOpened:
			text = loc.Text("tutorial.goal.08", new object[0]);
			break;
		}
		// Goal types not listed in the switch return the empty string.
		return text;
	}

	public GoalType type
	{
		get;
		private set;
	}

	public BigDouble requirement
	{
		get;
		private set;
	}

	public string description
	{
		get;
		private set;
	}
}
