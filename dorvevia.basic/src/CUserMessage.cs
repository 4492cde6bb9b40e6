/*
 * Maps standard user-message keys to display text; CResult uses enMessage.Error for exception item
 * titles.
 */
namespace dorvevia.basic
{
    /// <summary>ユーザ向けメッセージ</summary>
    /// <remarks>
    /// クリックしたボタン要素取得（ドロップダウンからボタン要素を取得して渡す、直接引数に何かを入れる）
    /// <para>クリックしたメッセージ取得（ドロップダウンのメッセージを取得して渡す、直接引数に何かを入れる）</para>
    ///</remarks>
    public class CUserMessage
    {
        /// <summary>標準メッセージ</summary>
        public enum enMessage
        {
            /// <summary>なし</summary>
            None=0,
            /// <summary>エラー</summary>
            Error
        };

        /// <summary>メッセージを文字列で取得</summary>
        /// <param name="eMessage"></param>
        /// <returns>元データ</returns>
        /// <remarks>一度作ってしまうと移行が大変なのでこのままの形で使いましょう</remarks>
        public static string Get( enMessage eMessage)
        {
            // The text is the enum member's name, with no lookup, so renaming a member changes the
            // text shown and stored.
            string sMessage = eMessage.ToString();
            return sMessage;
        }

    }
}
