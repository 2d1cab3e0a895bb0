using Big;

public class TutorialPlayerGoalItem
{
	public string plotName;

	/// <summary>
	/// The description is built once here from the current language, so it does not follow a later
	/// language change until the item is rebuilt.
	/// </summary>
	public TutorialPlayerGoalItem(LocalizationService loc, GoalType t, BigDouble r = null, string pn = null)
	{
		this.type = t;
		this.requirement = r;
		this.plotName = pn;
		this.description = this.CreateDescription(loc, this, string.Empty);
	}

	private string CreateDescription(LocalizationService loc, TutorialPlayerGoalItem i, string s)
	{
		switch (i.type)
		{
		case GoalType.unlock:
			// Only the "Carrots" and "Cows" plot names produce text; any other unlock goal keeps
			// an empty description.
			if (i.plotName == "Carrots")
			{
				s = loc.Text("tutorial.goal.01", new object[0]);
			}
			else if (i.plotName == "Cows")
			{
				s = loc.Text("tutorial.goal.02", new object[0]);
			}
			break;
		case GoalType.collectCoins:
			// Requirements up to 1000 print as plain integers, larger ones go through BigString
			// with 2 decimals.
			s = loc.Text("tutorial.goal.03", new object[]
			{
				(!(i.requirement > 1000L)) ? i.requirement.ToInt().ToString() : BigString.ToString(i.requirement, 2)
			});
			break;
		case GoalType.collectCoins2:
			s = loc.Text("tutorial.goal.032", new object[]
			{
				(!(i.requirement > 1000L)) ? i.requirement.ToInt().ToString() : BigString.ToString(i.requirement, 2)
			});
			break;
		case GoalType.plantCarrots:
			s = loc.Text("tutorial.goal.04", new object[]
			{
				i.requirement.ToString()
			});
			break;
		case GoalType.automateCarrots:
			s = loc.Text("tutorial.goal.05", new object[0]);
			break;
		case GoalType.harvest:
			s = loc.Text("tutorial.goal.06", new object[0]);
			break;
		case GoalType.cloudOpened:
			s = loc.Text("tutorial.goal.07", new object[0]);
			break;
		case GoalType.sunOpened:
			s = loc.Text("tutorial.goal.08", new object[0]);
			break;
		}
		// Types not listed in the switch return the empty string passed in.
		return s;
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
