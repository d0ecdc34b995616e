/*
 * Supplies stage JSON text and per-stage mob lists. Stage text comes either from an in-memory
 * table, where UpdateStageData keeps it AES-encrypted, or from a level text asset. GetStageName
 * resolves the asset's name, and in Survivor mode it picks one of several numbered variants. Mob
 * lists are cached per stage: they are filled first from a shared mob list asset, and otherwise
 * built by scanning the stage JSON for mob IDs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;

using System.Text;      // StringBuilder

// stage json data manager
public class StageDataManager
{
    /// <summary>
    /// Maps a stage index string to its encrypted stage JSON.
    /// </summary>
    static Dictionary<string, string> stageTable_ = new Dictionary<string, string>();
    /// <summary>
    /// Maps a stage index to mob IDs sorted by MobSortFunc, filled lazily.
    /// </summary>
    static Dictionary<int, List<int>> stageMobList_ = new Dictionary<int, List<int>>();

    public static string GetStageData(int stageIndex)
    {
        return GetStageData(stageIndex.ToString());
    }

    public static string GetStageData(string stageIndex)
    {
        // Table entries take precedence over asset files; a stage with no asset name gives null.
        if (!stageTable_.ContainsKey(stageIndex))
        {
            string fileName = GetStageName(stageIndex);
            if (string.IsNullOrEmpty(fileName))
                return null;
            TextAsset txtAsset = AssetBundleLoader.Load(fileName, typeof(TextAsset)) as TextAsset;

            return txtAsset.text;
        }

        return CryptUtil.AESDecrypt(stageTable_[stageIndex]);
    }

    public static void UpdateStageData(string stageIndex, JsonReader reader, string text)
    {
        int nested = 0;
        StringBuilder sb = new StringBuilder(1024);

        // The text is parsed with a new reader, so the passed reader is not read.
        reader = new JsonReader(text);

        while (reader.Read())
        {
            // Copies the raw characters after the stage_data property until its brackets balance,
            // so the value is taken as text rather than parsed.
            if (JsonUtil.IsPropertyToken(reader) && JsonUtil.IsPropertyName(reader, "stage_data"))
            {
                nested = 0;
                while (true)
                {
                    char c = (char)reader.NextChar();
                    // A quote is dropped only while nothing has been copied, and every backslash
                    // is dropped. A string value "[[1,2],[3]]" yields [[1,2],[3]]: nesting goes
                    // 1,2,1,2,1,0 and copying stops at that last bracket.
                    if ('"' != c || sb.Length != 0)
                    {
                        if ('\\' != (char)c)
                        {
                            sb.Append(c.ToString());
                        }
                    }

                    if (c == '[')
                        nested++;
                    else if (c == ']')
                    {
                        nested--;
                        // Copying also stops on a ']' seen before any '['.
                        if (nested <= 0)
                            break;
                    }
                }
                break;
            }
        }

        reader.Close();

        UpdateStageData(stageIndex, sb.ToString());
    }

    public static void UpdateStageData(string stageIndex, string stageData)
    {
        if (stageTable_.ContainsKey(stageIndex))
        {
            stageTable_.Remove(stageIndex);
        }

        // Removing the old entry first lets Add replace it without throwing.
        stageTable_.Add(stageIndex, CryptUtil.AESEncrypt(stageData));
    }

    // 스테이지 파일명을 반환한다.
    public static string GetStageName(int stageIndex)
    {
        return GetStageName(stageIndex.ToString());
    }

    public static string GetStageName(string stageIndex)
    {
        string fileName;
        TextAsset txtAsset;

        // Survivor stages may have variants named index-1, index-2 and so on; the count is found
        // by probing until a name is missing.
        if (SharedData.GetGameMode() == GameMode.Survivor)
        {
            int i = 1;
            fileName = "text/level/" + stageIndex + "-" + i;
            txtAsset = AssetBundleLoader.Load(fileName + ".txt", typeof(TextAsset)) as TextAsset;
            if (txtAsset == null)
                fileName = "text/level/" + stageIndex;

            // 몇 개의 서바이벌 스테이지가 있는지 개수를 구한다
            else
            {
                while (txtAsset != null)
                {
                    i++;
                    fileName = "text/level/" + stageIndex + "-" + i;
                    txtAsset = AssetBundleLoader.Load(fileName + ".txt", typeof(TextAsset)) as TextAsset;
                }
                // Random.Range with int bounds excludes the upper one, so with variants 1 to 3
                // present, i is 4 and the pick is 1, 2 or 3.
                fileName = "text/level/" + stageIndex.ToString() + "-" + Random.Range(1, i);
            }
        }
        else
        {
            fileName = "text/level/" + stageIndex;
        }
        // This final existence check makes a missing plain-named file return null.
        txtAsset = AssetBundleLoader.Load(fileName + ".txt", typeof(TextAsset)) as TextAsset;
        if (txtAsset == null)
            return null;

        return fileName + ".txt";
    }

    public static List<int> GetStageMobList(int stageIndex)
    {
        // An empty cache triggers loading the shared mob list; the recursive call then answers
        // from the filled cache.
        if (stageMobList_.Count == 0)
        {
            TextAsset txtAsset = AssetBundleLoader.Load("text/data/mobList.txt", typeof(TextAsset)) as TextAsset;
            if (txtAsset != null)
            {
                JsonReader reader = new JsonReader(txtAsset.text);
                int sageIndex = 0;
                List<int> mobs = null;

                while (reader.Read())
                {
                    if (JsonUtil.IsPropertyToken(reader))
                    {
                        if (JsonUtil.IsPropertyName(reader, "stageIndex"))
                        {
                            // Each list is stored under the last stageIndex read, so stageIndex
                            // must come before mobList inside each object.
                            sageIndex = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "mobList"))
                        {
                            mobs = new List<int>();
                            while (reader.Read())
                            {
                                if (JsonUtil.IsArrayEndToken(reader))
                                    break;

                                // Only integer tokens inside the array are kept.
                                if(reader.Token == JsonToken.Int)
                                {
                                    mobs.Add(JsonUtil.GetValueInt(reader));
                                }
                            }
                        }
                    }
                    else if (JsonUtil.IsObjectEndToken(reader))
                    {
                        mobs.Sort(MobSortFunc);
                        // Dictionary.Add throws on a repeated key, so each stageIndex may appear
                        // only once in the file.
                        stageMobList_.Add(sageIndex, mobs);
                    }
                }

                return GetStageMobList(stageIndex);
            }
            else
            {
                // When the shared list asset is missing, the stage's own data is scanned instead.
                return GetStageMobList2(stageIndex);
            }
        }
        else
        {
            if (stageMobList_.ContainsKey(stageIndex))
            {
                return stageMobList_[stageIndex];
            }
            else
                return GetStageMobList2(stageIndex);
        }
    }

    static List<int> GetStageMobList2(int stageIndex)
    {
        // The set drops repeated mob IDs.
        HashSet<int> mobs = new HashSet<int>();

        string stageData = GetStageData(stageIndex);
        if (string.IsNullOrEmpty(stageData))
            return null;

        JsonReader reader = new JsonReader(stageData);
        while (reader.Read())
        {
            // Matches every property named mob, at any depth.
            if ("PropertyName" == reader.Token.ToString())
            {
                if (JsonUtil.IsPropertyName(reader, "mob"))
                {
                    mobs.Add(JsonUtil.GetValueInt(reader));
                }
            }
        }


        // 모든 스테이지에서 사용되는 몹 리스트를 구한다
        List<int> mobList = new List<int>();
        // Takes up to six mobs in the set's enumeration order and sorts them afterwards.
        foreach (int mob in mobs)
        {
            // 상자는 제외
            if (CharacterDataManager.IsBox(mob))
                continue;   

            // 이벤트 몹 제외
            if (CharacterDataManager.IsEventMob(mob))
                continue;

            mobList.Add(mob);

            // 가넷, 마이스톤, 플랭이서스, 미투란샤, 도넛, 핫도기 딱 6종류만
            if (mobList.Count >= 6)
                break;
        }

        mobList.Sort(MobSortFunc);

        // 캐싱해둔다
        stageMobList_.Add(stageIndex, mobList);

        return mobList;
    }

    /// <summary>
    /// Orders by grade, then by ID: grades 1 and 2 put the grade 1 mob first whatever the IDs, and
    /// with equal grades ID 5 comes before 9.
    /// </summary>
    static int MobSortFunc(int mobid1, int mobid2)
    {
        int grade1 = CharacterDataManager.GetCharacterGrade(mobid1);
        int grade2 = CharacterDataManager.GetCharacterGrade(mobid2);
        if (grade1 == grade2)
            return mobid1.CompareTo(mobid2);

        return grade1.CompareTo(grade2);
    }
}
