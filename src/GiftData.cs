/// <summary>
/// Pairs a reward with the integer weight used when randomly picking gifts.
/// </summary>
public class GiftData {
    public IAPReward reward;
    public int       weight;

    public GiftData(IAPReward gr, int w){
        reward = gr;
        weight = w;
    }
}
