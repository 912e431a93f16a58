/*
 * Checks that the Resources assets the game loads at runtime exist. It collects one message per
 * missing asset or missing child, so a caller sees every problem at once instead of stopping at
 * the first.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CallaDex.UI;
using CallaDex.Stage;
using CallaDex.Resource;
using CallaDex.Cosmetics;
using CallaDex.Network.Dedicated;

namespace CallaDex.Core
{
    public static class RuntimeResourceContract
    {
        /// <summary>
        /// An empty list means everything resolved; messages appear in check order.
        /// </summary>
        public static List<string> Validate()
        {
            var errors = new List<string>();
            Require<GameObject>("CinematicLook", errors);
            Require<CosmeticCatalogReference>("CosmeticCatalogReference", errors);
            Require<DedicatedServerConfig>("DedicatedServerConfig", errors);
            Require<StageDefinitionRegistry>("StageDefinitionRegistry", errors);
            Require<ChoppableTreeCatalog>("ChoppableTreeCatalog", errors);
            Require<TeamSignalAssets>("TeamSignalAssets", errors);
            Require<SettingsMenu>("SettingsMenu", errors);
            Require<SoloBotGuideView>("SoloBotGuide", errors);
            Require<TMP_FontAsset>("JourneyFont", errors);
            Require<TMP_FontAsset>("JourneyKoreanFallback", errors);
            Require<GameObject>("Loot/OpeningChest", errors);
            Require<GameObject>("RoyalProcession/KingCarriageArt", errors);
            Require<Shader>("RoyalProcession/KingFaceBlush", errors);
            Require<GameObject>("ReviveCoffin/ReviveCoffinVisual", errors);
            Require<GameObject>("ReviveCoffin/ReviveSmoke", errors);
            Require<GameObject>("Audio/StageSounds", errors);
            // Looks for each StageSoundRig.Pieces child on the prefab checked above; if that
            // prefab is missing, the Require call has already reported it and nothing more is
            // added here.
            RequirePieces("Audio/StageSounds",StageSoundRig.Pieces,errors);
            // Checks Meadow/GrassPatch0 through Meadow/GrassPatch2.
            for (int i = 0; i < 3; i++)
                Require<GameObject>($"Meadow/GrassPatch{i}", errors);
            foreach (string file in StaticDataCatalog.Files)
                Require<TextAsset>(StaticDataCatalog.ResourcePath(file), errors);
            // This layout file is checked on its own, apart from StaticDataCatalog.Files.
            Require<TextAsset>(StaticDataCatalog.ResourcePath("stage100-layout.json"), errors);
            foreach (string path in RuntimeMaterialLibrary.Paths)
                Require<Material>(path, errors);
            return errors;
        }

        static void Require<T>(string path,List<string>errors) where T:Object
        {
            // An asset of a different type at the path also fails, since Load<T> returns null; the
            // message names the type, e.g. "Required Resources.Load<Shader> failed:
            // RoyalProcession/KingFaceBlush".
            if(Resources.Load<T>(path)==null)errors.Add("Required Resources.Load<"+typeof(T).Name+"> failed: "+path);
        }
        static void RequirePieces(string path,IEnumerable<string>pieces,List<string>errors)
        {
            GameObject root=Resources.Load<GameObject>(path);if(root==null)return;
            // transform.Find resolves each piece relative to the prefab root, so a piece may be a
            // slash-separated child path.
            foreach(string piece in pieces)if(root.transform.Find(piece)==null)errors.Add("Required child '"+piece+"' missing: "+path);
        }
    }
}
