namespace Scada.WebEngine.WebLogic {
    using Scada.Common;

    /// <summary>
    /// 実行条件クラス
    /// </summary>
    public class ExecutionPrecondition {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="windowContextCount">
        /// 開いているコンテキストの数
        /// </param>
        internal ExecutionPrecondition(int windowContextCount) {
            this.WindowContextCount = windowContextCount;
        }

        /// <summary>
        /// 別の実行条件を追加する。
        /// </summary>
        /// <param name="executionPrecondition">
        /// 追加する実行条件
        /// </param>
        public void AppendPrecondition(ExecutionPrecondition executionPrecondition) {
            // The argument is validated before it is read, so a null argument is rejected instead
            // of being dereferenced below.
            ArgumentValidation.Validate("executionPrecondition", executionPrecondition);
            // Counts add up, so merging several preconditions gives the total of open screen
            // contexts; nothing here guards against int overflow or negative counts.
            this.WindowContextCount += executionPrecondition.WindowContextCount;
        }

        /// <summary>
        /// 開いている画面コンテキストの数を
        /// 取得する
        /// </summary>
        public int WindowContextCount {get; private set;}
    }
}
