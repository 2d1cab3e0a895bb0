using System.Collections.Generic;

/// <summary>
/// The parameters sent with every analytics event; GlobalAnalyticsParameters is bound under all its
/// interfaces, so it serves this type.
/// </summary>
public interface GameAnalyticsParameters
{
    void AddFlurryParameters(Dictionary<string, string> p);
    void AddOmniataParameters(Dictionary<string, string> p);
    void AddFacebookParameters(Dictionary<string, object> p);
}
