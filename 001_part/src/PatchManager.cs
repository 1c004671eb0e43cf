/*
 * Loads the resources listed for a patch group, one per frame, and reports progress through
 * Message. Files reads PatchList.txt from StreamingAssets and keeps the paths whose s_PATCH column
 * matches the group. Download drops paths already loaded in this session, shows the progress
 * prefab and starts Run. Run loads each texture, releases it and records the path as loaded.
 * DeleteAllFiles clears that record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class PatchManager : Singleton<PatchManager>
{
    public class Row
    {
        public string s_PATCH;
        public string s_PATH;
    }

    private readonly HashSet<string> loaded = new HashSet<string>();
    private int downloaded;
    private int total;

    public int DownloadedFileCount
    {
        get { return downloaded; }
    }

    public int TotalFileCount
    {
        get { return total; }
    }

    private static string ListPath
    {
        get { return Path.Combine(Application.streamingAssetsPath, "PatchList.txt"); }
    }

    // The version of the patch list that this client holds.
    public string Signature
    {
        get
        {
            // Hashes the whole list file with MD5 and returns the hash as lowercase hex without
            // dashes, so any change to the file changes the value.
            byte[] hash = MD5.HashData(File.ReadAllBytes(ListPath));
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
        }
    }

    public void DownloadUserPatch()
    {
        Download(Files("User"));
    }

    public void DownloadQuestPatch(QuestInstance quest)
    {
        Download(Files("Quest"));
    }

    public void DownloadPVPQuestPatch(QuestInstance quest)
    {
        Download(Files("PVP"));
    }

    public void PreloadCard(List<int> ids)
    {
        List<string> files = new List<string>();
        foreach (int id in ids)
        {
            files.Add(ConstData.GetCardPicPath(id));
        }
        Download(files);
    }

    public void DeleteAllFiles()
    {
        loaded.Clear();
        new SystemServiceProvider().ClearLocalData();
    }

    public Vector2 GetOriginTextureSize(string path)
    {
        return Vector2.zero;
    }

    private List<string> Files(string patch)
    {
        List<string> files = new List<string>();
        foreach (Row row in TableReader.Read<Row>(ListPath))
        {
            if (row.s_PATCH == patch)
            {
                files.Add(row.s_PATH);
            }
        }
        return files;
    }

    private void Download(List<string> files)
    {
        // Paths loaded earlier are removed first, so TotalFileCount counts only new work;
        // repeating a call with the same list gives a total of 0.
        files.RemoveAll(delegate(string file) { return loaded.Contains(file); });
        downloaded = 0;
        total = files.Count;
        ResourceManager.Instance.CreatePrefabInstance("Common/DownloadProgress", null);
        StartCoroutine(Run(files));
    }

    private IEnumerator Run(List<string> files)
    {
        yield return null;
        foreach (string file in files)
        {
            // Each file is bracketed by two DownloadProgress messages with one frame between them.
            Message.Send(MessageID.DownloadProgress, 0.5f);
            yield return null;
            // The texture is released at once, which drops the reference taken by this load.
            ResourceManager.Instance.LoadTexture(file).DecreaseReferenceCount();
            loaded.Add(file);
            downloaded++;
            Message.Send(MessageID.DownloadProgress, 0f);
        }
        // DownloadEnd goes out one frame after the last file, and also when the list was empty.
        yield return null;
        Message.Send(MessageID.DownloadEnd);
    }
}
