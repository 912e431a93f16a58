using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// Resources 에 실린 정적 데이터 파일 전체의 바이트로 만든 결정론적 다이제스트(데이터 버전).
    /// 파일 집합은 닫힌 목록이며, 줄바꿈만 정규화한다.
    /// </summary>
    public static class StaticDataCatalog
    {
        /// <summary>정적 데이터가 놓인 Resources 하위 폴더.</summary>
        public const string ResourceFolder = "StageData";

        // 다이제스트에 들어가는 파일의 닫힌 목록(이 순서대로 섞는다).
        public static readonly string[] Files =
        {
            "balance.json", "stage1-layout.json", "stage2-layout.json", "stage3-layout.json",
            "stage4-layout.json", "stage5-layout.json", "stage6-layout.json", "stage7-layout.json",
            "stage8-layout.json", "items.json", "upgrades.json", "maintenance-shop.json",
            "solo-bot.json", "carriage-riding.json", "endless-terrain-v1.json", "advance.json",
            "challenge-chunk-v1.json", "cart-shop-registration.json", "position-validation.json",
        };

        /// <summary>파일마다 이름·줄바꿈·CR 을 뺀 내용·줄바꿈을 차례로 SHA-256 에 넣어 소문자 16진 다이제스트를 만든다.</summary>
        public static string ComputeVersion(IEnumerable<(string file, byte[] bytes)> files)
        {
            // Each file is written as its name, '\n', its content, '\n'. The separators keep
            // content moved between a name and its data from producing the same stream.
            using (SHA256 sha = SHA256.Create())
            {
                byte[] newline = { (byte)'\n' };
                // Order is significant. Feeding the same files in another order gives a different
                // digest.
                foreach ((string file, byte[] raw) in files)
                {
                    byte[] name = Encoding.UTF8.GetBytes(file);
                    sha.TransformBlock(name, 0, name.Length, null, 0);
                    sha.TransformBlock(newline, 0, 1, null, 0);
                    byte[] normalized = StripCarriageReturns(raw);
                    sha.TransformBlock(normalized, 0, normalized.Length, null, 0);
                    sha.TransformBlock(newline, 0, 1, null, 0);
                }
                // Finishes the hash. All of the data was already fed through TransformBlock.
                sha.TransformFinalBlock(Array.Empty<byte>(), 0, 0);

                StringBuilder hex = new StringBuilder(64);
                // 32 bytes as two lowercase hex digits each gives the 64 characters reserved
                // above.
                foreach (byte b in sha.Hash) hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }

        // CR 을 모두 뺀다. 게시 경로에 따라 줄바꿈이 갈려 다이제스트가 달라지지 않게 한다.
        // CR 이 없으면 할당 없이 원본을 그대로 쓴다.
        private static byte[] StripCarriageReturns(byte[] bytes)
        {
            int crCount = 0;
            foreach (byte b in bytes)
                if (b == 0x0D) crCount++;
            // With no CRs the caller's array is returned as is, so the result must not be
            // modified.
            if (crCount == 0) return bytes;

            byte[] normalized = new byte[bytes.Length - crCount];
            int width = 0;
            foreach (byte b in bytes)
                if (b != 0x0D) normalized[width++] = b;
            return normalized;
        }

        // Resources 는 확장자를 떼고 읽는다.
        public static string ResourcePath(string file) =>
            ResourceFolder + "/" + Path.GetFileNameWithoutExtension(file);

        /// <summary>
        /// The value is computed once and cached. The empty string from a failed Load is not null,
        /// so it is cached too and is never retried this session.
        /// </summary>
        private static string version;
        public static string Version => version ?? (version = Load());

        // 파일이 하나라도 없으면 빈 문자열을 낸다.
        private static string Load()
        {
            // Adding to the list in Files order fixes the hashing order.
            var bundle = new List<(string, byte[])>(Files.Length);
            foreach (string file in Files)
            {
                TextAsset text = Resources.Load<TextAsset>(ResourcePath(file));
                if (text == null)
                {
                    Debug.LogError($"StaticDataCatalog: Resources/{ResourcePath(file)} 이 없다. 데이터 버전을 낼 수 없다.");
                    return string.Empty;
                }
                bundle.Add((file, text.bytes));
            }
            return ComputeVersion(bundle);
        }
    }
}
