/*
 * The spending counterpart of FundsGained: it holds price, currency, spend type and detail, and
 * flattens them into a string dictionary under Spend-prefixed keys.
 */
using System.Collections.Generic;
using Big;

public class FundsSpent {
    public BigDouble price;
    public GameService.CurrencyType c;
    public string spendType;
    public string spendDetail;

    public Dictionary<string, string> asDictionary(){
        return new Dictionary<string, string>{
            { "SpendAmount", price.ToString() },
            { "SpendCurrency", c.ToString() },
            { "SpendType", spendType },
            { "SpendDetail", spendDetail }
        };
    }
}
