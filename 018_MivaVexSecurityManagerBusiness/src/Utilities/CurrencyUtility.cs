/*
 * Maps a currency enum to its display symbol and caches each answer in a static dictionary. On the
 * first request for a code, all specific cultures are scanned. A RegionInfo is built from each
 * culture's LCID, and cultures that throw are skipped. The first region whose ISO currency code
 * equals the enum member's name supplies the symbol, so a member named EUR is compared with "EUR".
 * When no region matches, "$" is returned, and that fallback is cached too.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class CurrencyUtility
    {
        private static readonly Dictionary<CurrencyCodeEnum, string> _currencyCache = new Dictionary<CurrencyCodeEnum, string>();

        public static string GetCurrencySymbolFromCurrencyCode(CurrencyCodeEnum currencyCode)
        {
            if (_currencyCache.ContainsKey(currencyCode))
            {
                return _currencyCache[currencyCode];
            }

            var symbol = tryGetCurrencySymbol(currencyCode.ToString(), out var currency) ? currency : "$";

            _currencyCache[currencyCode] = symbol;
            return symbol;
        }

        private static bool tryGetCurrencySymbol(string isoCurrencySymbol, out string symbol)
        {
            symbol = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(culture =>
                {
                    try
                    {
                        return new RegionInfo(culture.LCID);
                    }
                    catch
                    {
                        // A culture whose LCID cannot produce a RegionInfo becomes null here, and
                        // the null-conditional check below drops it.
                        return null;
                    }
                })
                .Where(ri => ri?.ISOCurrencySymbol == isoCurrencySymbol)
                .Select(ri => ri.CurrencySymbol)
                .FirstOrDefault();

            return symbol != null;
        }
    }
}
