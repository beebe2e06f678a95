/*
 * Carries the result of running a function: the URLs to open in new screen contexts.
 */
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic {
    /// <summary>
    /// 関数実行の結果を入れる値クラス
    /// </summary>
    public class ExecuteFunctionResultValue {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExecuteFunctionResultValue() {
            // Starts empty, not null, so callers can add URLs without a null check.
            this.OpenUrlInNewContext = new List<string>();
        }

        /// <summary>
        /// 新たに画面を開くURLのリストを取得または設定する。
        /// </summary>
        public List<string> OpenUrlInNewContext {get; set;}
    }
}
