// Stand-in for the Google Play OBB downloader plug-in (not on this machine): the expansion file is
// "fetched" into <Engine.DataFolder>/obb about a second of frames after FetchOBB.
using System.IO;
using UnityEngine;

public interface IGooglePlayObbDownloader
{
    string PublicKey { get; set; }
    string GetMainOBBPath();
    string GetExpansionFilePath();
    void FetchOBB();
}

public static class GooglePlayObbDownloadManager
{
    static IGooglePlayObbDownloader _Downloader;

    public static IGooglePlayObbDownloader GetGooglePlayObbDownloader()
    {
        if (_Downloader == null)
            _Downloader = new ObbDownloader();
        return _Downloader;
    }

    public static bool IsDownloaderAvailable()
    {
        return true;
    }

    class ObbDownloader : IGooglePlayObbDownloader
    {
        const int FetchFrames = 30;

        public string PublicKey { get; set; }

        public string GetMainOBBPath()
        {
            string folder = Path.Combine(Engine.DataFolder ?? string.Empty, "obb");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public string GetExpansionFilePath()
        {
            return GetMainOBBPath();
        }

        /// <summary>
        /// PublicKey is never read here and no download runs; the file is only written after
        /// FetchFrames frames, unlike the plug-in, which fetches from Google Play.
        /// </summary>
        public void FetchOBB()
        {
            Engine.Print("log", "fetching expansion file");
            string file = Path.Combine(GetMainOBBPath(), "main." + AndroidJavaObject.VersionCode + ".com.weltavex.loner.obb");
            WaitFrames(FetchFrames, () => File.WriteAllText(file, "expansion data"));
        }

        static void WaitFrames(int frames, System.Action done)
        {
            Engine.Post(() =>
            {
                if (frames <= 1) done();
                else WaitFrames(frames - 1, done);
            });
        }
    }
}
