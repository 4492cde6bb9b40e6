/*
 * Holds one user's session state: identifying codes and names plus three timestamps.
 */
using System;

namespace dorvevia.basic.SharedData
{
    /// <summary>
    /// 사용자 로그인 기준을 정의한 데이터구조
    /// '05. Login Check Process
    /// </summary>
    public class CUserSession
    {
        public string SessionCode { get; set; } = "";
        public int UserNo { get; set; } = 0;
        public string UserId { get; set; } = "";
        public string UserName { get; set; } = "";
        /// <summary>
        /// All three dates default to the local clock at object creation, not to any stored login
        /// time.
        /// </summary>
        public DateTime BeginDate { get; set; } = DateTime.Now;
        public DateTime FinalDate { get; set; } = DateTime.Now;
        public DateTime CheckDate { get; set; } = DateTime.Now;
    }
}
