/*
 * Makes sure a database file exists under the persistent data path, seeding it from streaming
 * assets when it is missing, and builds a "URI=file:" connection string for it. DeleteDataFile
 * removes the file, so the next check seeds it again.
 */
using System.IO;
using UnityEngine;

public class SQLiteUtil
{
    public static string GetConnectionString(string _file)
    {
        return "URI=file:" + CheckDataFile(_file);
    }

    public static void DeleteDataFile(string _file)
    {
        Debug.Log(string.Format("SQLiteUtil.DeleteDataFile - before delete: {0}", _file));

        string dbFilePath = Path.Combine(Application.persistentDataPath, _file);
        if (!File.Exists(dbFilePath))
            return;

        File.Delete(dbFilePath);
        Debug.Log(string.Format("SQLiteUtil.DeleteDataFile - after delete: {0}", _file));
    }

    /// <summary>
    /// An existing file is returned untouched, so a changed asset never replaces it.
    /// </summary>
    public static string CheckDataFile(string _file)
    {
        string dbFilePath = Path.Combine(Application.persistentDataPath, _file);
        if (!File.Exists(dbFilePath)) // 문서폴더에 DB 파일이 없다면..
        {
            string assetFilePath = Path.Combine(Application.streamingAssetsPath, _file); // DB 파일을 어셋에서 글어 오자.
            // A path containing "://" cannot be read with File, so it is fetched with WWW and the
            // loop spins until the request completes.
            if (assetFilePath.Contains("://"))
            {
                // DB 다운로드
                WWW www = new WWW(assetFilePath);
                while (!www.isDone)
                {
                    // .. http 통신이 다 끝날 때까지 기다림
                }

                if (string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        // If this write fails, no file is left behind and the next call tries
                        // again.
                        File.WriteAllBytes(dbFilePath, www.bytes);
                    }
                    catch (System.Exception)
                    {
                        // .. 다운로드한 데이타 쓰기 실패
                    }
                }
                else
                {
                    // DB 다운로드 실패 .. 빈 파일을 생성
                    FileStream stream = File.Create(dbFilePath);
                    stream.Close();
                }
            }
            else if (File.Exists(assetFilePath))
            {
                File.Copy(assetFilePath, dbFilePath, true);
            }
            else
            {
                FileStream stream = File.Create(dbFilePath);
                stream.Close();
            }
        }

        return dbFilePath;
    }
}
