using Big;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The figures after a harvest: the seeds now owned, counted up from zero, and the profit
/// multiplier they give.
/// </summary>
public class HarvestPostEventUIAnim : MonoBehaviour
{
    public Text SeedsText;
    public Text MultiplierText;
    public float RollSeconds = 2f;

    BigDouble m_seeds = new BigDouble(0);
    float m_rolled = 1f;

    public void Show(BigDouble seeds, BigDouble multiplier)
    {
        m_seeds = seeds;
        m_rolled = 0f;
        SeedsText.text = BigString.ToString(new BigDouble(0));
        MultiplierText.text = "x" + multiplier.ToString(2);
    }

    void Update()
    {
        if (m_rolled < 1f) {
            m_rolled = Mathf.Min(1f, m_rolled + Time.deltaTime / RollSeconds);
            SeedsText.text = BigString.ToString((m_seeds * (double)m_rolled).RoundSmall(200));
        }
    }
}
