namespace QuataTix.Logic.Events.Print
{
  /// <summary>
  /// Represents a payload for the publish and subscribe event of the print.
  /// </summary>
  public sealed class PrintTaskEventPayload
  {
    /// <summary>
    /// The fields are read-only, so a payload cannot change after it is published.
    /// </summary>
    private readonly PrintTaskState _state;
    private readonly int _totalPageCount;
    private readonly int _progressCount;

    /// <summary>
    /// Initializes a new instance of the PrintTaskEventPayload class.
    /// </summary>
    /// <param name="state">
    /// The print task state.
    /// </param>
    /// <param name="totalPageCount">
    /// The total page count.
    /// </param>
    /// <param name="progressCount">
    /// The progress count.
    /// </param>
    public PrintTaskEventPayload(
      PrintTaskState state,
      int totalPageCount,
      int progressCount)
    {
      _state = state;
      _totalPageCount = totalPageCount;
      _progressCount = progressCount;
    }

    /// <summary>
    /// 印刷処理状態を取得します。
    /// </summary>
    public PrintTaskState State
    {
      get { return _state; }
    }

    /// <summary>
    /// 総ページ数を取得します。
    /// </summary>
    public int TotalPageCount
    {
      get { return _totalPageCount; }
    }

    /// <summary>
    /// 進捗状況(カウント数)を取得します。
    /// </summary>
    /// <remarks>
    /// 進捗状況はカウント数となります。正常に印刷ドキュメントの生成が完了している場合は、総ページ数と同じカウント数が返ってきます。
    /// 印刷ドキュメントの生成に失敗している場合は、失敗した時点でのカウント数が返ってきます。
    /// 例えば、10ページのドキュメントであれば進捗状況が10であれば正常に処理が完了しており、
    /// 5の場合は5ページまでは成功して印刷ドキュメントに加えられているが、6ページで失敗した可能性が考えられます。
    /// このプロパティは、Print()イベント処理に対応しています。
    /// </remarks>
    public int ProgressCount
    {
      // On success this equals TotalPageCount. A smaller value is the count reached before
      // generation failed: 5 of 10 means pages 1 to 5 were added.
      get { return _progressCount; }
    }
  }
}
