/*
 * Holds one result record (status, button layout, chosen result, default button, message texts and
 * query details) with per-property defaults, and Dispose empties two of the texts.
 */
using System;

namespace dorvevia.basic
{
    [Serializable]
    public class CResultItem
    {
        /// <summary>
        /// No initializer, so this stays DateTime.MinValue until a caller assigns it.
        /// </summary>
        public DateTime CreateTime { get; set; }
        public CResult.enStatus Status { get; set; } = CResult.enStatus.None;
        public CResult.enButtons Buttons { get; set; } = CResult.enButtons.OK;
        public CResult.enResult Result { get; set; } = CResult.enResult.None;
        public CResult.enDefault DefaultButton { get; set; } = CResult.enDefault.Button1;
        public string Subject { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Detail { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
        public string Query { get; set; } = string.Empty;
        public string SqlCode { get; set; } = string.Empty;
        public int LifeTime { get; set; } = 0;

        public CResultItem()
        {
        }

        /// <summary>
        /// Runs when the garbage collector reclaims the item, and reuses Dispose.
        /// </summary>
        ~CResultItem()
        {
            Dispose();
        }

        /// <summary>
        /// Empties only Subject and Detail; Title, Location, Query, SqlCode, LifeTime and the enum
        /// values keep what they hold.
        /// </summary>
        public void Dispose()
        {
            Subject = string.Empty;
            Detail = string.Empty;
        }
    }
}
