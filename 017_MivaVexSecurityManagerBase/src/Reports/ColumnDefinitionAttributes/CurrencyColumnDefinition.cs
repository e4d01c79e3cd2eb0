/*
 * Currency column attribute that summarizes by default, shows "-" for empty values and uses a "$"
 * sign. Outside the class, SetCurrencySign is the only way to change the sign.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes
{
    public class CurrencyColumnDefinition : ColumnDefinition
    {
        public CurrencyColumnDefinition(bool shouldSummarize = true) : base()
        {
            FormatType = FormatTypeEnum.Currency;
            ShouldSummarize = shouldSummarize;
            EmptyValueText = "-";
            CurrencySign = "$";
        }
        public void SetCurrencySign(string currencySign)
        {
            this.CurrencySign = currencySign;
        }
        public string CurrencySign { get; private set; }
    }
}
