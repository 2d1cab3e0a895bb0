/*
 * Holds one income event's amount, currency, type and detail, and flattens them into a string
 * dictionary, with amount and currency turned to text by ToString.
 */
using System.Collections.Generic;
using Big;

public class FundsGained {
    public BigDouble funds;
    public GameService.CurrencyType c;
    public string incomeType;
    public string incomeDetail;

    public Dictionary<string, string> asDictionary(){
        return new Dictionary<string, string>{
            { "IncomeAmount", funds.ToString() },
            { "IncomeCurrency", c.ToString() },
            { "IncomeType", incomeType },
            { "IncomeDetail", incomeDetail }
        };
    }
}
