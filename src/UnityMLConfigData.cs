/// <summary>
/// Holds one row of the ML settings table: alternative ID, file name and decision type.
/// </summary>
public class UnityMLConfigData
{
	public string decisionID;

	public string filename;

	public string decisionType;

	public UnityMLConfigData(string id, string file, string type)
	{
		this.decisionID = id;
		this.filename = file;
		this.decisionType = type;
	}
}
