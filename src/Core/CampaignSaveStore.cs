using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>
    /// Campaign saves on disk, one JSON file per save id under the launch's Saves directory (QA
    /// launches keep theirs apart, see RuntimeLaunchSession.DataDirectory).
    /// </summary>
    public static class CampaignSaveStore
    {
        public static string Directory =>
            Path.Combine(Application.persistentDataPath, RuntimeLaunch.Current.DataDirectory("Saves"));

        /// <summary>Every readable save, the most recently updated first.</summary>
        public static List<CampaignSaveData> List()
        {
            var saves = new List<CampaignSaveData>();
            if (!System.IO.Directory.Exists(Directory)) return saves;
            foreach (string path in System.IO.Directory.GetFiles(Directory, "*.json"))
            {
                CampaignSaveData save = Read(path);
                if (save != null) saves.Add(save);
            }
            saves.Sort((a, b) => b.updatedUnixSeconds.CompareTo(a.updatedUnixSeconds));
            return saves;
        }

        /// <summary>Writes through a temporary file, so a failed write never leaves half a save.</summary>
        public static bool Write(CampaignSaveData save)
        {
            if (!IsValidId(save.id)) return false;
            string path = PathOf(save.id), temporary = path + ".tmp";
            // A new save needs a free slot; an existing one is always overwritten.
            if (!File.Exists(path) && CampaignSaveRules.IsFull(List().Count)) return false;
            try
            {
                System.IO.Directory.CreateDirectory(Directory);
                File.WriteAllText(temporary, JsonUtility.ToJson(save));
                if (File.Exists(path)) File.Replace(temporary, path, null);
                else File.Move(temporary, path);
                return true;
            }
            catch (Exception error) when (error is IOException || error is UnauthorizedAccessException)
            {
                Debug.LogWarning("캠페인 저장에 실패했습니다: " + error.Message);
                return false;
            }
        }

        public static bool Rename(string id, string name)
        {
            if (!IsValidId(id) || !CampaignSaveRules.IsValidName(name)) return false;
            CampaignSaveData save = Read(PathOf(id));
            if (save == null) return false;
            save.name = name.Trim();
            return Write(save);
        }

        public static bool Delete(string id)
        {
            if (!IsValidId(id)) return false;
            try
            {
                string path = PathOf(id);
                if (!File.Exists(path)) return false;
                File.Delete(path);
                return true;
            }
            catch (Exception error) when (error is IOException || error is UnauthorizedAccessException)
            {
                Debug.LogWarning("캠페인 저장을 지우지 못했습니다: " + error.Message);
                return false;
            }
        }

        private static string PathOf(string id) => Path.Combine(Directory, id + ".json");

        // Ids are the 32 hex digits of Guid "N", so an id can never name a path outside the folder.
        private static bool IsValidId(string id) => id != null && id.Length == 32 && Guid.TryParseExact(id, "N", out _);

        private static CampaignSaveData Read(string path)
        {
            try
            {
                var save = JsonUtility.FromJson<CampaignSaveData>(File.ReadAllText(path));
                return save != null && IsValidId(save.id) && Path.GetFileNameWithoutExtension(path) == save.id ? save : null;
            }
            catch (Exception error) when (error is IOException || error is UnauthorizedAccessException || error is ArgumentException)
            {
                Debug.LogWarning("캠페인 저장을 읽지 못했습니다: " + error.Message);
                return null;
            }
        }
    }
}
