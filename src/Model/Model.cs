/*
 * Shared helpers: an extension that turns an enum value into display text, a record of one sync
 * run's user, API, result and timing, and a token that pairs a cancellation token with an optional
 * progress callback.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using DevExpress.Xpo;

namespace GALNOREL.ClientData.Model
{
    public static class EnumHelper
    {
        /// <summary>
        /// Returns null when T is not an enum; otherwise it returns the member's
        /// DescriptionAttribute text, or else its ToString name. A combined flags value or an
        /// undefined number such as 7 matches no field, so its ToString text comes back unchanged.
        /// </summary>
        public static string GetDescription<T>(this T enumValue) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                return null;
            }

            string description = enumValue.ToString();
            var fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
            if (fieldInfo == null)
            {
                return description;
            }

            object[] attrs = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
            if (attrs.Length > 0)
            {
                description = ((DescriptionAttribute)attrs[0]).Description;
            }

            return description;
        }


    }
    public class SyncResult
    {
        public int UserId { get; }
        public string UserName { get; }
        public string Api { get; private set; }

        public string Result { get; private set; }

        public DateTime Start { get; }

        public DateTime End { get; set; }

        /// <summary>
        /// Start is stamped here with local time and End by SetResult, so the span runs from
        /// creation to the reported result.
        /// </summary>
        public SyncResult(int userId, string userName)
        {
            UserId = userId;
            UserName = userName;
            Start = DateTime.Now;
        }

        public void SetResult(string result, string api)
        {
            Result = result;
            Api = api;
            End = DateTime.Now;
        }

        public override string ToString()
        {
            return $"\nUser   : {UserName}({UserId})\n" + 
                $"API    : {Api}\n" + 
                $"Time   : {Start} to {End}\n" +
                $"Result : {Result}\n";
        }
    }

    public class TaskToken
    {
        private readonly Action _reportProgressChange;

        public CancellationToken CancelToken { get; }

        /// <summary>
        /// With no arguments the token is never cancelled and ReportProgress does nothing.
        /// </summary>
        public TaskToken(CancellationToken cancellationToken = default(CancellationToken), Action reportProgressChange = null )
        {
            CancelToken = cancellationToken;
            _reportProgressChange = reportProgressChange;
        }
        public void ReportProgress()
        {
            _reportProgressChange?.Invoke();
        }

    }

}
