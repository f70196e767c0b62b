/// <summary>
/// Holds the user-facing Japanese texts shown while downloading, while loading the 3D model and on
/// error screens. Error cases come as title and message pairs: no free storage, failed zip
/// download, failed extraction and network errors. For downloads and extraction there is one pair
/// that offers a retry and one that gives up and points back to the top screen.
/// </summary>
public class Messages
{
	//ダウンロード中のメッセージ
	public const string TermUpdateMessage          = "ご利用規約または、このAppの使い方が新しくなりましたのでダウンロードします。";
	public const string ModelLoadMessage           = "3Dモデルをロードしています";
	public const string DownloadProgressTitle      = "ダウンロード中";
	//エラー画面のメッセージ
	public const string ZipDownloadEnoughStorageTitle   = "ストレージの空き領域がありません";
	public const string ZipDownloadEnoughStorageMessage = "ストレージは”設定”で管理できます。";

	public const string ZipDownloadConfirmRetryTitle 	= "データのダウンロードに失敗しました。";
	public const string ZipDownloadConfirmRetryMessage	= "再度ダウンロードしますか？";

	public const string ZipDownloadRetryAbortTitle 		= "データのダウンロードに失敗しました。";
	public const string ZipDownloadRetryAbortMessage 	= "TOP画面より再度ダウンロードをお試しください。";

	public const string ZipExtractConfirmRetryTitle		= "データの展開に失敗しました。";
	public const string ZipExtractConfirmRetryMessage	= "再度ダウンロードしますか？";

	public const string ZipExtractRetryAbortTitle	    = "";
	public const string ZipExtractRetryAbortMessage	    = "TOP画面より再度ダウンロードをお試しください。";

    public const string NetworkErrorTitle               = "通信エラー";
    public const string NetworkErrorMessage             = "通信中にエラーが発生しました。電波状況の良いところでお試し下さい。";

    public const string NetworkErrorMustRetryTitle      = "通信エラー";
    public const string NetworkErrorMustRetryMessage    = "通信中にエラーが発生しました。電波状況の良いところでお試しください。";
}
