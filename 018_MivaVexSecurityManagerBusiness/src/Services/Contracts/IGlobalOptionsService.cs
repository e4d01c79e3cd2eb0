/*
 * Contract for global options keyed by OptionIDEnum. It has typed async getters for class, string,
 * bool, int, DateTime, TimeSpan and Image values, a synchronous default lookup, typed update
 * overloads, and a synchronous ForceRefresh.
 */
using System;
using System.Threading.Tasks;
using System.Drawing;
using OptionIDEnum = MivaVex.SecurityManager.Business.Enums.OptionIDEnum;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IGlobalOptionsService
    {
        /// <summary>
        /// The class constraint limits the generic getter to reference types, so value types go
        /// through the typed getters.
        /// </summary>
        Task<T> GetOption<T>(OptionIDEnum optionID) where T : class;
        Task<string> GetOption_String(OptionIDEnum optionID);
        Task<bool> GetOption_Bool(OptionIDEnum optionID);
        Task<int> GetOption_Integer(OptionIDEnum optionID);
        Task<DateTime> GetOption_DateTime(OptionIDEnum optionID);
        Task<TimeSpan> GetOption_TimeSpan(OptionIDEnum optionID);
        Task<Image> GetOption_Image(OptionIDEnum optionID);
        object GetDefaultOption(OptionIDEnum optionID);
        Task UpdateOption(OptionIDEnum optionID, string value);
        /// <summary>
        /// Overload resolution picks the most specific update, so a value whose static type is
        /// object, such as a boxed bool, lands on this overload.
        /// </summary>
        Task UpdateOption(OptionIDEnum optionID, object value);
        Task UpdateOption(OptionIDEnum optionID, bool value);
        Task UpdateOption(OptionIDEnum optionID, TimeSpan value);
        Task UpdateOption(OptionIDEnum optionID, DateTime value);
        Task UpdateOption(OptionIDEnum optionID, int value);
        Task UpdateOption(OptionIDEnum optionID, Image value);
        void ForceRefresh();
    }
}
