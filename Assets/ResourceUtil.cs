/*
 * Builds every local file path, local file URL and server URL the app uses for downloaded content,
 * by joining a root with fixed segments through URLConcat. Local locations hang off the persistent
 * data root; per-car locations add a lowercase, space-free car folder and then a generation
 * folder. Server locations hang off the configured server root read from SceneStatus, and app-wide
 * server content is further keyed by the app version. The zip helpers map a DownloadContentsType
 * to a file name pattern filled with a version, either on the server or in the local temp folder,
 * and GetContentLength reports a file's size on disk.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// リソースのメソッド群.(サーバ,ローカル)
/// </summary>
public class ResourceUtil
{
    /// <summary>
    /// StremingAssetsのパスを取得.
    /// </summary>
    public static string GetStremingAssetsPath()
    {
        return Application.streamingAssetsPath;
    }

    public static string GetParsistentDataPath()
    {
        // Local root for all downloaded data; every local path below is built from this value, so
        // changing it moves all content at once.
        return ContentsPathDirectory.GetPersistentApplicationRoot();
    }

    public static string GetParsistentDataURL()
    {
        return "file://" + GetParsistentDataPath();
    }

    public static string GetStremingAssetsURL()
    {
        return "file://" + GetStremingAssetsPath();
    }

    public static string GetParsistentCarContentsRootPath( string car, string generation )
    {
        // Produces the same path as GetLocalCarRootPath: persistent root, normalized car folder,
        // then generation.
        return URLConcat(
            GetParsistentDataPath(),
            GetCarPathName(car),
            generation
            );
    }

    public static string GetParsistentCarContentsRootURL( string car, string generation )
    {
        // URL form of the car root; the generation is the last part, so only its leading slashes
        // are trimmed.
        return URLConcat(
            GetParsistentDataURL(),
            GetCarPathName(car),
            generation
            );
    }

    public static string GetCarPathName( string car )
    {
        // Null or empty names are passed through unchanged, so callers get that value back instead
        // of an exception.
        if( string.IsNullOrEmpty( car ) ){
            return car;
        }

        // Removes spaces and lowercases, for example "Car X" becomes "carx", so the same folder
        // name is used in local paths and server URLs.
        return car.Replace(" ", string.Empty).ToLower();
    }

    /// <summary>
    /// サーバーのルートURL
    /// </summary>
    public static string GetServerRootURL()
    {
        // Read from the shared SceneStatus singleton on each call, so it reflects whatever
        // AppConfig is loaded at that moment; SceneStatus must be set up before any server URL is
        // built.
        return SceneStatus.Instance.AppConfig.ServerRootURL;
    }

    public static string GetServerCarRootURL( string car, string generation )
    {
        CarStatus carStatus =  SceneStatus.Instance.CarStatus;

        // Server root, car folder and generation; every per-car server URL below appends to this.
        return URLConcat(
            GetServerRootURL(),
            GetCarPathName( car ),
            generation
           );
    }

    public static string GetServerVersionFileURL()
    {
        // The version file sits under the app-version folder, so a different AppVersion reads a
        // different version file.
        return URLConcat( GetServerAppContentsURL(), "version" );
    }

    public static string GetServerCarContentsURL( string car, string generation )
    {
        return URLConcat( GetServerCarRootURL(car, generation), "contents" );
    }

    public static string GetServerCarEmanualURL( string car, string generation )
    {
        return URLConcat( GetServerCarRootURL(car, generation), "emanual" );
    }

    public static string GetServerCarFaqURL( string car, string generation )
    {
        return URLConcat( GetServerCarRootURL(car, generation), "faq" );
    }

    public static string GetServerNewsListURL( string car, string generation )
    {
        // On the server the news list is under jsondata, while locally it is under
        // contents/root/jsonData, see GetLocalNewsListPath.
        return URLConcat( GetServerCarRootURL(car, generation), "jsondata", "news_list.json" );
    }

    public static string GetServerCatalogListURL( string car, string generation )
    {
        return URLConcat( GetServerCarRootURL(car, generation), "jsondata", "car_library.json" );
    }

    public static string GetServerCarModelURL( string car, string generation )
    {
        // Adds the running platform's name from Application.platform, so each platform fetches its
        // own model set, e.g. the URL ends in model/Android on an Android device.
        return URLConcat( GetServerCarRootURL(car, generation), "model", Application.platform.ToString() );
    }

    public static string GetServerAppContentsURL()
    {
        //appcontents/1.0.0
        AppConfig config =  SceneStatus.Instance.AppConfig;
        return URLConcat( GetServerRootURL(), "appcontents", config.AppVersion );
    }

    public static string GetServerAppContentsJSONURL()
    {
        // The app contents JSON lives in the same app-version folder as the version file.
        return URLConcat(GetServerAppContentsURL(), "appcontents.json");
    }

    /// <summary>
    /// Contents Versionファイルのパス
    /// </summary>
    public static string GetLocalVersionFilePath()
    {
        // Local counterpart of the server version file, stored directly under the persistent root.
        return URLConcat( GetParsistentDataPath(), "version" );
    }

    /// <summary>
    /// Contents Versionファイルのパス
    /// </summary>
    public static string GetLocalBackupWebVersionFilePath()
    {
        // Stored at the same root as the version file, under its own name webversion.
        return URLConcat( GetParsistentDataPath(), "webversion" );
    }

    public static string GetLocalCarRootPath( string car, string generation )
    {
        return URLConcat(
            GetParsistentDataPath(),
            GetCarPathName( car ),
            generation
            );
    }

    /// <summary>
    /// コンテンツダウンロード先.
    /// </summary>
    public static string GetLocalCarContentsPath( string car, string generation )
    {
        // Destination for the Contents zip, as resolved by GetLocalContentsRootPath.
        return URLConcat( GetLocalCarRootPath( car, generation ), "contents" );
    }

    /// <summary>
    /// Eマニュアルダウンロード先
    /// </summary>
    public static string GetLocalCarEmanualContentsPath( string car, string generation )
    {
        return URLConcat( GetLocalCarRootPath( car, generation ), "contents/e_manual_cnt*" );
    }

    /// <summary>
    /// カタログリスト
    /// </summary>
    public static string GetLocalCatalogListPath()
    {
        // One catalog list for all cars, at the persistent root rather than under a car folder.
        return URLConcat( GetParsistentDataPath(), "car_library.json" );
    }

    /// <summary>
    /// カタログファイル配置ルート
    /// </summary>
    public static string GetLocalCatalogRootPath( string car, string generation )
    {
        return URLConcat( GetLocalCarRootPath( car, generation), "contents/library_cnt/catalog" );
    }

    /// <summary>
    /// カタログファイルパス
    /// </summary>
    public static string GetLocalCatalogPath( string catalogId, string car, string generation )
    {
        // The catalogId becomes the final path part, e.g. catalogId abc gives
        // .../contents/library_cnt/catalog/abc.
        return URLConcat( GetLocalCarRootPath( car, generation), "contents/library_cnt/catalog", catalogId );
    }

    /// <summary>
    /// カタログサムネイルファイル配置ルート
    /// </summary>
    public static string GetLocalCatalogThumbnailRoot( string car, string generation )
    {
        return URLConcat( GetLocalCarRootPath( car, generation), "contents/library_cnt/thumbnail" );
    }

    /// <summary>
    /// カタログサムネイルファイルパス
    /// </summary>
    public static string GetLocalCatalogThumbnailPath( string car, string generation, string catalogId )
    {
        // The thumbnail name is the catalogId plus .jpg, e.g. abc gives
        // .../library_cnt/thumbnail/abc.jpg; the catalogId comes last in the parameter list here
        // but first in GetLocalCatalogPath.
        return URLConcat( GetLocalCarRootPath( car, generation), "contents/library_cnt/thumbnail", catalogId + ".jpg" );
    }

    /// <summary>
    /// FAQコンテンツダウンロード先.
    /// </summary>
    public static string GetLocalCarFaqContentsPath( string car, string generation )
    {
        return URLConcat( GetLocalCarRootPath( car, generation), "contents/faq_cnt" );
    }

    /// <summary>
    /// お知らせ
    /// </summary>
    public static string GetLocalNewsListPath( string car, string generation )
    {
        return URLConcat( GetLocalCarRootPath(car, generation), "contents/root/jsonData/news_list.json" );
    }

    /// <summary>
    /// モデルデータダウンロード先.
    /// </summary>
    public static string GetLocalCarModelPath( string car, string generation )
    {
        // Destination for the Model zip, as resolved by GetLocalContentsRootPath.
        return URLConcat( GetLocalCarRootPath( car, generation ), "model" );
    }

    public static string GetLocalCarModelURL( string car, string generation )
    {
        // Same folder as GetLocalCarModelPath, expressed as a file URL.
        return GetFileURLFromLocalPath( GetLocalCarModelPath( car, generation ) );
    }

    /// <summary>
    /// TEMPディレクトリ
    /// Externalにコンテンツ（zip）を置くの起きに、ここにDownloadしたコンテンツを置く
    /// </summary>
    public static string GetLocalTemporaryDirPath()
    {
        return URLConcat( GetParsistentDataPath(), "temp" );
    }

    /// <summary>
    /// 車種選択状態を保存するファイルパス
    /// </summary>
    public static string GetCarStatusPath()
    {
        return URLConcat( GetParsistentDataPath(), "carstatus.json"  );
    }

    public static string GetFileURLFromLocalPath( string localPath )
    {
        return "file://" + localPath;
    }

    public static string GetLocalAppContentsPath()
    {
        // App-wide content that is not per car lives here; term, howtouse and both appcontents
        // JSON files are inside it.
        return URLConcat( GetParsistentDataPath(), "appcontents" );
    }

    public static string GetLocalAppContentsTermPath()
    {
        return URLConcat( GetLocalAppContentsPath(), "term" );
    }

    public static string GetLocalAppContentsHowtousePath()
    {
        return URLConcat( GetLocalAppContentsPath(), "howtouse" );
    }

    /// <summary>
    /// appcontents.jsonの書き込み先パス
    /// </summary>
    public static string GetLocalAppContentsJSONPath()
    {
        return URLConcat( GetLocalAppContentsPath(), "appcontents.json" );
    }

    /// <summary>
    /// サーバからダウンロードしてきた appcontents.json の書き込み先
    /// ※appcontents.json と分けるのは、新しいappcontents.jsonとみなしてしまうため
    /// </summary>
    public static string GetLocalServerAppContentsJSONPath()
    {
        return URLConcat( GetLocalAppContentsPath(), "server_appcontents.json" );
    }

    /// <summary>
    /// サーバの、コンテンツzipファイルのURL
    /// </summary>
    public static string GetServerContentsZipURL( DownloadContentsType contentsType, string car, string generation, string version )
    {
        // Both start null so a type without a case falls through to the null check below.
        string contentsDir = null;
        string fileNameFormat = null;

        switch( contentsType )
        {
            // 3D
            case DownloadContentsType.Model:
            // Model zips sit under the platform-specific model folder.
            contentsDir = GetServerCarModelURL( car, generation );
            fileNameFormat = "model_{0}.zip";
            break;

            // エクステリア＆インテリア
            case DownloadContentsType.Contents:
            contentsDir = GetServerCarContentsURL( car, generation );
            fileNameFormat = "contents_{0}.zip";
            break;

            // Eマニュアル
            case DownloadContentsType.Emanual:
            contentsDir = GetServerCarEmanualURL( car, generation );
            fileNameFormat = "emanual_{0}.zip";
            break;

            // FAQ
            case DownloadContentsType.Faq:
            contentsDir = GetServerCarFaqURL( car, generation );
            fileNameFormat = "faq_{0}.zip";
            break;

            default:
            break;
        }

        // Any type without a case, such as an integer cast to DownloadContentsType outside the
        // four members, returns null instead of a URL.
        if( string.IsNullOrEmpty( contentsDir ) || string.IsNullOrEmpty( fileNameFormat ) ){
            return null;
        }

        // Example: type Faq with version 5 gives server root/car/generation/faq/faq_5.zip.
        return URLConcat( contentsDir, string.Format( fileNameFormat, version ) );
    }

    /// <summary>
    /// ローカルの、コンテンツzipファイルのパス
    /// </summary>
    public static string GetLocalContentsZipPath( DownloadContentsType contentsType, string contentsFileVersion )
    {
        // Every zip type is saved in the same temp folder; the file name prefix alone keeps the
        // types apart.
        string saveDir = GetLocalTemporaryDirPath();
        string fileNameFormat = null;

        switch( contentsType )
        {
            // 3D
            case DownloadContentsType.Model:
            fileNameFormat = "model_{0}.zip";
            break;

            // エクステリア＆インテリア
            case DownloadContentsType.Contents:
            fileNameFormat = "contents_{0}.zip";
            break;

            // Eマニュアル
            case DownloadContentsType.Emanual:
            fileNameFormat = "emanual_{0}.zip";
            break;

            // FAQ
            case DownloadContentsType.Faq:
            fileNameFormat = "faq_{0}.zip";
            break;

            default:
            break;
        }

        // A type without a case leaves fileNameFormat null, so null is returned instead of a path.
        if( string.IsNullOrEmpty( saveDir ) || string.IsNullOrEmpty( fileNameFormat ) ){
            return null;
        }

        // Example: type Model with version 2 gives persistent root/temp/model_2.zip; the same
        // version must be passed when measuring it with LocalContentsZipLength.
        return URLConcat( saveDir, string.Format( fileNameFormat, contentsFileVersion ));
    }

    /// <summary>
    /// 現在展開されている、コンテンツzipファイルのサイズ(Byte)を取得
    /// ※パスが、コンテンツファイルのディレクトリだった場合は、正確でないサイズの可能性がある
    /// </summary>
    public static long LocalContentsZipLength( DownloadContentsType contentsType, string contentsFileVersion )
    {
        // Measures the zip in the temp folder, not the folder it was extracted to.
        string path = GetLocalContentsZipPath( contentsType, contentsFileVersion );

        if( string.IsNullOrEmpty( path ) ){
            // A type without a case is reported as zero bytes, the same as a missing file.
            return 0;
        }

        return GetContentLength(path);
    }

    /// <summary>
    /// ローカルの、コンテンツzipファイルを展開した、ディレクトリのパス
    /// </summary>
    public static string GetLocalContentsRootPath( DownloadContentsType contentsType, string car, string generation )
    {
        // Stays null for a type without a case, and that null is returned as is.
        string rootDir = null;

        switch( contentsType )
        {
            // 3D
            case DownloadContentsType.Model:
            rootDir = GetLocalCarModelPath( car, generation );
            break;

            // エクステリア＆インテリア
            case DownloadContentsType.Contents:
            rootDir = GetLocalCarContentsPath( car, generation );
            break;

            // Eマニュアル
            case DownloadContentsType.Emanual:
            rootDir = GetLocalCarEmanualContentsPath( car, generation );
            break;

            // FAQ
            case DownloadContentsType.Faq:
            rootDir = GetLocalCarFaqContentsPath( car, generation );
            break;

            default:
            break;
        }

        return rootDir;
    }



    /// <summary>
    /// URLを連結する
    /// </summary>
    public static string URLConcat(params string[] urls)
    {
        // Null or empty input gives null; a single part is returned untouched, without any
        // trimming.
        if( urls == null || urls.Length == 0 ){
            return null;
        }else if( urls.Length == 1 ){
            return urls[0];
        }

        string sep = "/";
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        int length = urls.Length;
        int counter = 0;
        // Trace: ("a/", "/b/", "/c") appends a, then /b, then /c, producing a/b/c; slashes inside
        // a part, as in contents/library_cnt, are left alone.
        foreach( string str in urls )
        {
            if( counter == 0 ){
                //最初は右側を切る
                builder.Append( str.TrimEnd('/') );
            }else if( counter ==  length - 1 ){
                //最後は左側を切る
                builder.Append( sep ).Append( str.TrimStart('/') );
            }else{
                //途中は両方切る
                builder.Append( sep ).Append( str.Trim('/') );
            }
            counter++;
        }

        return builder.ToString();
    }

    public static long GetContentLength(string path)
    {
        if( string.IsNullOrEmpty( path ) ){
            return 0;
        }

        // File.Exists is false for directories, so a path naming an extracted directory reports 0
        // rather than a size.
        if( !File.Exists( path ) ){
            return 0;
        }

        try {
            FileInfo file = new FileInfo(path);
            return file.Length;
        }catch( Exception ){
            return 0;
        }
    }

    public static string AddDisableCacheURL(string url)
    {
        string sep = null;
        // If the URL already has a query, the marker is appended as another parameter; otherwise
        // it starts the query.
        if (url.IndexOf("?") != -1)
        {
            sep = "&";
        }
        else
        {
            sep = "?";
        }

        // Local time to the millisecond makes each request URL different, e.g. a/version becomes
        // a/version?__t= followed by 17 digits, so caches keyed on the URL do not match.
        return url + sep + "__t=" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
    }
}
