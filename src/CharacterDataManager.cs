/*
 * Loads character rows, per-level base stats, level-up experience, sell prices, party buffs and
 * balance rates from JSON text assets into lookup tables. The tables live on one lazily created
 * instance and are read through static queries. Combat stats come from cloning a base stat row
 * keyed by level, grade and attack type. Character growth scales, enchantment, item boosts, party
 * buffs, equipment and mode-specific rates are then layered onto the clone in a fixed order.
 * History flags (opened, new, max level) and hide flags sit on each character row and change only
 * through the static setters. Most static members reach the tables through the instance property,
 * so the first such call triggers all loading.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterDataManager {
    public static int MAX_ENCHANT_LEVEL = 5;
    /// <summary>
    /// Enchant levels above MAX_ULTIMATE_ENCHANT_LEVEL make ApplyEnchantStatus set hp, atk and def
    /// to 0 instead of scaling them.
    /// </summary>
    public static int MAX_ULTIMATE_ENCHANT_LEVEL = 8;
    public static int MAX_GRADE = 6;

    /// <summary>
    /// One row of characterList.txt, stored in characterTable_ under its id as text. The five float
    /// arrays are indexed by (int)CharacterType. This lets a character carry separate attack delay,
    /// crit rate and stat scales for use as a Player and as a Monster. LoadCharacterData sizes each
    /// array to the number of CharacterType names.
    /// </summary>
    class sCharacterData {
        public string prefab;
        public string name;
        public int grade;
        public AttackType attackType;
        public float[] atkDelay;
        public float[] criRate;
        public float[] atkScale;
        public float[] hpScale;
        public float[] defScale;

        /// <summary>
        /// Runtime history flags that the data file never sets. Reset clears them; OpenHistory,
        /// SetHistoryNew and SetHistoryMaxLv set them.
        /// </summary>
        public bool isOpened = false;
        public bool isNew = false;
        public bool isMaxLv = false;

		/// <summary>
		/// isDataHidden keeps the file's hidden value. isHidden starts equal to it and is
		/// recomputed by UpdateLockedCharacter for rows not hidden by data. The list and random
		/// queries skip any row whose isHidden is set.
		/// </summary>
		public bool isHidden = false;
		public bool isDataHidden = false;
		
		/// <summary>
		/// Both fields stay 0 when a row omits maxgrade or evolve_id, the same value their getters
		/// return for an unknown id.
		/// </summary>
		public int	maxGrade = 0;  // 최대 진화 등급
		public int	evolveID = 0;
    };

    /// <summary>
    /// Keyed by the character id as decimal text, so every int lookup calls ToString first.
    /// </summary>
    Dictionary<string, sCharacterData> characterTable_ = new Dictionary<string, sCharacterData>();
    /// <summary>
    /// Keyed by GetStatusKey(level, grade, attack type). Rows from all four status files share this
    /// one table and differ by the attack-type digit.
    /// </summary>
    Dictionary<string, sStatusData> statusTable_ = new Dictionary<string, sStatusData>();
    /// <summary>
    /// Level number to its giveExp and maxExp pair, read by GetExp, GetMaxExpByLevel and GetLevel.
    /// </summary>
    Dictionary<int, sLevelUpData> levelTable_ = new Dictionary<int, sLevelUpData>();
    /// <summary>
    /// Grade to sell price. GetCharacterPrice reads it by the character's grade alone.
    /// </summary>
    Dictionary<int, int> priceTable_ = new Dictionary<int, int>();
    /// <summary>
    /// Keyed by bosstype + mode * 10000, the same sum used by GetBossRateData.
    /// </summary>
    Dictionary<int, sStatusRate> bossRateTable_ = new Dictionary<int, sStatusRate>();
    /// <summary>
    /// Keyed by theme number, which callers derive as stageIndex / 10000.
    /// </summary>
    Dictionary<int, sStatusRate> themeRateTable_ = new Dictionary<int, sStatusRate>();
    /// <summary>
    /// Keyed by the type text; ApplySurvivorRateStatus looks up "atk", "def" and "hp".
    /// </summary>
    Dictionary<string, sSurvivorRate> survivorRateTable_ = new Dictionary<string, sSurvivorRate>();

    /// <summary>
    /// Filled field by field from the pvp section; the last atk, def and hp values read there are
    /// the ones kept.
    /// </summary>
    sStatusRate pvpRate;

    /// <summary>
    /// Buffs in file order, handed out directly by GetPartyBuffDataList and walked by
    /// ApplyPartyBuffStatus.
    /// </summary>
    List<sPartyBuffData> partyBuffList_ = new List<sPartyBuffData>();

    EnhanceDataManager	enhanceDatas;
    public EnhanceDataManager	EnhanceDatas { get { return enhanceDatas; } }

    /// <summary>
    /// Runs only from the instance getter. A duplicate key in any file makes Dictionary.Add throw,
    /// so instance_ is not assigned and the next access starts every load again on a new object.
    /// Status lookups later combine several tables, so every loader has to finish before queries
    /// are meaningful.
    /// </summary>
    private CharacterDataManager() {
		LoadCharacterData();

        LoadStatusData("text/data/statusDefense.txt", AttackType.Defense);
        LoadStatusData("text/data/statusAttack.txt", AttackType.Attack);
        LoadStatusData("text/data/statusComplex.txt", AttackType.Complex);
        LoadStatusData("text/data/statusSupport.txt", AttackType.Support);

        LoadLevelData("text/data/levelUpGoldList.txt");

        LoadPriceData("text/data/TB_M_CHAR_SELL_PRICE.txt");

        LoadPartyBuffData();

		LoadBalanceData();

		// Created after every table here is filled, and initialised before the instance getter
		// stores the object.
		enhanceDatas = new EnhanceDataManager();
		enhanceDatas.Init();
    }

    static CharacterDataManager instance_;
    public static CharacterDataManager instance {
        get {
            // Lazy creation: the first static query pays for all file loading. instance_ is
            // assigned nowhere else, so the tables stay for the rest of the run and Reset only
            // clears flags.
            if (instance_ == null) {
                instance_ = new CharacterDataManager();
            }
            return instance_;
        }
    }

    /// <summary>
    /// The cap rises by 5 per grade, from 10 at grade 1 to 30 at grade 5. Grade 6 and every other
    /// value give 30, including the grade 0 returned for an id not in the table. GetExp passes -1
    /// to reach that fallback on purpose.
    /// </summary>
    static public int GetMaxLevel(int character) {
	    int class_grade = CharacterDataManager.GetCharacterGrade(character);
		switch (class_grade) {
			case 1:		return 10;
			case 2:		return 15;
			case 3:		return 20;
			case 4:		return 25;
			case 5:		return 30;
			case 6:
			default:	return 30;
		}
    }


    /// <summary>
    /// Clears the three history flags on every row but leaves the hide flags, then reloads names.
    /// When no instance exists yet it returns without creating one, so it never triggers loading.
    /// </summary>
    static public void Reset() {
        if (instance_ == null) {
            return;
        }

        if (instance_.characterTable_ == null) {
            return;
        }

        foreach (sCharacterData data in instance_.characterTable_.Values) {
            data.isMaxLv = false;
            data.isNew = false;
            data.isOpened = false;
        }

        instance_.UpdateCharacterName();
    }

    void UpdateCharacterName() {
        // Walks the same file as LoadCharacterData but changes only names, passing each name key
        // through StringDictionary. Inside each object the id has to come before name, because the
        // name goes to the row of the last id read. An id that was not loaded at construction
        // makes the indexer throw KeyNotFoundException.
        StringDictionary dictionary = new StringDictionary("characterList.txt");

        TextAsset textAsset = AssetBundleLoader.Load("text/data/characterList.txt", typeof(TextAsset)) as TextAsset;
        int character = 0;
        LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
        while (reader.Read()) {
            if (reader.Token == LitJson.JsonToken.PropertyName) {
                if (JsonUtil.IsPropertyName(reader, "id")) {
                    character = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "name")) {
                    characterTable_[character.ToString()].name = dictionary.Get(JsonUtil.GetValue(reader));
                }
            }
        }
    }

    void LoadCharacterData() {
        StringDictionary dictionary = new StringDictionary("characterList.txt");

        TextAsset textAsset = AssetBundleLoader.Load("text/data/characterList.txt", typeof(TextAsset)) as TextAsset;
        sCharacterData info = null;
        // One slot per CharacterType name. This relies on the enum values running from 0 to count
        // - 1, so that (int)CharacterType.Player and (int)CharacterType.Monster index the arrays.
        int num_characters = System.Enum.GetNames(typeof(CharacterType)).Length;
        int character = 0;
        LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
        while (reader.Read()) {
            // A new row starts at each ObjectStart with neutral values: no delay, no crit, and
            // scale 1. With scale 1, a missing scale field leaves base stats unchanged when
            // GetStatusData multiplies them.
            if (reader.Token == LitJson.JsonToken.ObjectStart) {
                info = new sCharacterData();
                info.atkDelay = new float[num_characters];
                info.criRate = new float[num_characters];
                info.atkScale = new float[num_characters];
                info.hpScale = new float[num_characters];
                info.defScale = new float[num_characters];
                for (int i = 0; i < num_characters; ++i) {
                    info.atkDelay[i] = 0f;
                    info.criRate[i] = 0f;
                    info.atkScale[i] = 1f;
                    info.hpScale[i] = 1f;
                    info.defScale[i] = 1f;
                }
            }
            else if (reader.Token == LitJson.JsonToken.ObjectEnd) {
                // The row is stored under the last id read. Each id has to be unique because Add
                // throws on a repeat.
                characterTable_.Add(character.ToString(), info);
            }
            else if (reader.Token == LitJson.JsonToken.PropertyName) {
                if (JsonUtil.IsPropertyName(reader, "id")) {
                    character = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "name")) {
                    info.name = dictionary.Get(JsonUtil.GetValue(reader));
                }
                else if (JsonUtil.IsPropertyName(reader, "prefab")) {
                    info.prefab = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "grade")) {
                    info.grade = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "attacktype")) {
                    info.attackType = (AttackType)JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "uAtkDly")) {
                    // The u-prefixed keys and the plain atk, hp and def keys fill the Player slot;
                    // the m-prefixed keys fill the Monster slot.
                    info.atkDelay[(int)CharacterType.Player] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "uCri")) {
                    info.criRate[(int)CharacterType.Player] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mAtkDly")) {
                    info.atkDelay[(int)CharacterType.Monster] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mCri")) {
                    info.criRate[(int)CharacterType.Monster] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "atk")) {
                    info.atkScale[(int)CharacterType.Player] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "hp")) {
                    info.hpScale[(int)CharacterType.Player] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "def")) {
                    info.defScale[(int)CharacterType.Player] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mAtk")) {
                    info.atkScale[(int)CharacterType.Monster] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mHp")) {
                    info.hpScale[(int)CharacterType.Monster] = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mDef")) {
                    info.defScale[(int)CharacterType.Monster] = JsonUtil.GetValueFloat(reader);
                }
				else if (JsonUtil.IsPropertyName(reader, "hidden")) {
					// Setting both flags lets the data-hidden state survive UpdateLockedCharacter,
					// which only recomputes isHidden for rows whose isDataHidden is false.
					info.isHidden = info.isDataHidden = JsonUtil.GetValueBoolean(reader);
				}
				else if( JsonUtil.IsPropertyName( reader, "maxgrade" ) ) {
					info.maxGrade = JsonUtil.GetValueInt(reader);
				}
				else if( JsonUtil.IsPropertyName( reader, "evolve_id" ) ) {
					info.evolveID = JsonUtil.GetValueInt(reader);
				}
            }
        }
    }

	/// <summary>
	/// Reads UnlockManager afresh on every call, so the hidden flags reflect unlock progress only
	/// as of the most recent call.
	/// </summary>
	static public void UpdateLockedCharacter() {
		foreach (string key in instance.characterTable_.Keys) {
			sCharacterData data = instance.characterTable_[key];
			// Characters hidden by data stay hidden. Others are hidden only while locked, so a
			// character that was locked shows again after unlocking.
			if (!data.isDataHidden) {
				data.isHidden = instance.IsLockedCharacter(int.Parse(key), data.grade);
			}
		}
	}

	/// <summary>
	/// A grade above UnlockManager.getMobGradeMax() is locked whatever its theme. Otherwise only
	/// Hero ids (1500 to 1599) are locked, and only until isOpenHell returns true. Example: with a
	/// grade cap of 4, a grade-5 Nature character is locked, and a grade-3 Hero stays locked until
	/// Hell opens.
	/// </summary>
	bool IsLockedCharacter(int character, int grade) {
		if (grade > UnlockManager.getMobGradeMax()) {
			return true;
		}

		CharacterTheme theme = GetCharacterTheme(character);
		switch (theme) {
		case CharacterTheme.Hero:
			return (UnlockManager.isOpenHell() == false);
		}

		return false;
	}

    /// <summary>
    /// Each file holds grade groups, each with a detail array of per-level rows. The grade read
    /// before a detail array applies to every row in it. The attackType argument, not the file
    /// content, supplies the type digit of the key. A row is stored at its ObjectEnd under the
    /// current level, so a row without a level reuses the previous one, and Add then throws on the
    /// repeated key.
    /// </summary>
    void LoadStatusData(string path, AttackType attackType) {
        TextAsset textAsset = AssetBundleLoader.Load(path, typeof(TextAsset)) as TextAsset;

        sStatusData info = null;
        int grade = 0;
        int level = 0;

        LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
        while (reader.Read()) {
            if (JsonUtil.IsPropertyName(reader, "grade")) {
                grade = JsonUtil.GetValueInt(reader);
            }
            else if (JsonUtil.IsPropertyName(reader, "detail")) {
                // The inner loop consumes tokens up to the detail array's end. The outer loop then
                // resumes after that array and can read the next grade.
                while (reader.Read()) {
                    if (reader.Token == LitJson.JsonToken.ArrayEnd) {
                        break;
                    }

                    if (reader.Token == LitJson.JsonToken.ObjectStart) {
                        info = new sStatusData();
                    }
                    else if (reader.Token == LitJson.JsonToken.ObjectEnd) {
                        // Example: level 12 and grade 3 give the text of 1230 plus the attack
                        // type's int value.
                        statusTable_.Add(GetStatusKey(level, grade, attackType), info);
                    }
                    else if (reader.Token == LitJson.JsonToken.PropertyName) {
                        if (JsonUtil.IsPropertyName(reader, "level")) {
                            level = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "atk")) {
                            info.atk = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "def")) {
                            info.def = JsonUtil.GetValueInt(reader);
                        }
                        else if (JsonUtil.IsPropertyName(reader, "hp")) {
                            info.hp = JsonUtil.GetValueInt(reader);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// sLevelUpData is a value type here, since its fields are set on an unassigned local. Each Add
    /// therefore stores a copy, and resetting the fields afterwards leaves stored entries intact.
    /// Reading stops at the first ArrayEnd, so the level objects have to sit in a single flat
    /// array.
    /// </summary>
    void LoadLevelData(string path) {
        TextAsset textAsset = AssetBundleLoader.Load(path, typeof(TextAsset)) as TextAsset;

        sLevelUpData info;
        int level = 0;
        info.maxExp = info.giveExp = 0;

        LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
        while (reader.Read()) {
            if (reader.Token == LitJson.JsonToken.ArrayEnd) {
                break;
            }
            else if (reader.Token == LitJson.JsonToken.ObjectEnd) {
                levelTable_.Add(level, info);
                info.maxExp = info.giveExp = 0;
            }
            else if (reader.Token == LitJson.JsonToken.PropertyName) {
                if (JsonUtil.IsPropertyName(reader, "level")) {
                    level = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "giveExp")) {
                    info.giveExp = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "maxExp")) {
                    info.maxExp = JsonUtil.GetValueInt(reader);
                }
            }
        }
    }

    /// <summary>
    /// Price and grade carry over between objects, so an object missing one of them reuses the
    /// previous value. Each grade may appear only once, or Add throws.
    /// </summary>
    void LoadPriceData(string path) {
        TextAsset textAsset = AssetBundleLoader.Load(path, typeof(TextAsset)) as TextAsset;

        int grade = 0;
        int price = 0;

        LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
        while (reader.Read()) {
            if (JsonUtil.IsObjectEndToken(reader)) {
                priceTable_.Add(grade, price);
            }
            else if (JsonUtil.IsPropertyToken(reader)) {
                if (JsonUtil.IsPropertyName(reader, "price")) {
                    price = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "grade")) {
                    grade = JsonUtil.GetValueInt(reader);
                }
            }
        }
    }

    /// <summary>
    /// Construction path: reads levelBalance.txt and hands its text to the public overload.
    /// </summary>
    void LoadBalanceData() {
		TextAsset textAsset = AssetBundleLoader.Load("text/data/levelBalance.txt", typeof(TextAsset)) as TextAsset;
		LoadBalanceData(textAsset.text);
    }

	bool isBalanceLoaded = false;
	/// <summary>
	/// isBalanceLoaded is set after the first full parse. Because the constructor already parses
	/// levelBalance.txt, later calls on the instance return at once. Each section name hands the
	/// shared reader to a helper, which consumes tokens until that section's outer array closes;
	/// parsing then continues here with the next property.
	/// </summary>
	public void LoadBalanceData(string text) {
        if (isBalanceLoaded) {
            return;
        }

        LitJson.JsonReader reader = new LitJson.JsonReader(text);
        while (reader.Read()) {
            if (reader.Token == LitJson.JsonToken.PropertyName) {
                if (JsonUtil.IsPropertyName(reader, "boss")) {
                    LoadBossRateData(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "theme")) {
                    LoadThemeRateData(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "survivor")) {
                    LoadSurvivorRateData(reader);
                }
				else if (JsonUtil.IsPropertyName(reader, "pvp")) {
                    LoadPvPRateData(reader);
				}
            }
        }

        isBalanceLoaded = true;
    }

    /// <summary>
    /// Entered with the reader on the boss property name. num_Brace counts array nesting, so the
    /// loop stops exactly when the array that opened the section closes and leaves later sections
    /// to the caller. One entry is added per ObjectEnd, and the key and fields are reset to 0 for
    /// the next object.
    /// </summary>
    void LoadBossRateData(LitJson.JsonReader reader) {
        int bossType = 0;
        sStatusRate rate = new sStatusRate();

        int num_Brace = 0;
        while (reader.Read()) {
            if (reader.Token == LitJson.JsonToken.ArrayStart) {
                num_Brace++;
            }
            else if (reader.Token == LitJson.JsonToken.ArrayEnd) {
                num_Brace--;

                if (num_Brace == 0)
                    break;
            }
            else if (JsonUtil.IsObjectEndToken(reader)) {
                bossRateTable_.Add(bossType, rate);
                bossType = 0;
                rate.atk = rate.def = rate.hp = 0f;
            }
            else if (JsonUtil.IsPropertyToken(reader)) {
                if (JsonUtil.IsPropertyName(reader, "bosstype")) {
                    bossType = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "mode")) {
					// The mode is folded into the key as mode * 10000 added to the bosstype,
					// matching GetBossRateData. bosstype has to come before mode in each object,
					// because reading bosstype overwrites the key. Example: bosstype 3 with mode 2
					// gives key 20003.
					bossType = bossType + (JsonUtil.GetValueInt(reader) * 10000);
                }
                else if (JsonUtil.IsPropertyName(reader, "atk")) {
                    rate.atk = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "def")) {
                    rate.def = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "hp")) {
                    rate.hp = JsonUtil.GetValueFloat(reader);
                }
            }
        }
    }

    /// <summary>
    /// Same bracket counting as the boss section. Each object becomes one entry keyed by its theme
    /// number, and a missing atk, def or hp stays at the 0 it was reset to.
    /// </summary>
    void LoadThemeRateData(LitJson.JsonReader reader) {
        int themeType = 0;
        sStatusRate rate = new sStatusRate();

        int num_Brace = 0;
        while (reader.Read()) {
            if (reader.Token == LitJson.JsonToken.ArrayStart) {
                num_Brace++;
            }
            else if (reader.Token == LitJson.JsonToken.ArrayEnd) {
                num_Brace--;

                if (num_Brace == 0)
                    break;
            }
            else if (JsonUtil.IsObjectEndToken(reader)) {
                themeRateTable_.Add(themeType, rate);
                themeType = 0;
                rate.atk = rate.def = rate.hp = 0f;
            }
            else if (JsonUtil.IsPropertyToken(reader)) {
                if (JsonUtil.IsPropertyName(reader, "theme")) {
                    themeType = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "atk")) {
                    rate.atk = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "def")) {
                    rate.def = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "hp")) {
                    rate.hp = JsonUtil.GetValueFloat(reader);
                }
            }
        }
    }

    /// <summary>
    /// Same bracket counting as the boss section, but keyed by the type text.
    /// ApplySurvivorRateStatus later reads the "atk", "def" and "hp" entries.
    /// </summary>
    void LoadSurvivorRateData(LitJson.JsonReader reader) {
        string type = string.Empty;
        sSurvivorRate rate = new sSurvivorRate();

        int num_Brace = 0;
        while (reader.Read()) {
            if (reader.Token == LitJson.JsonToken.ArrayStart) {
                num_Brace++;
            }
            else if (reader.Token == LitJson.JsonToken.ArrayEnd) {
                num_Brace--;

                if (num_Brace == 0)
                    break;
            }
            else if (JsonUtil.IsObjectEndToken(reader)) {
                survivorRateTable_.Add(type, rate);
                type = string.Empty;
                rate.init = rate.interval = 0f;
            }
            else if (JsonUtil.IsPropertyToken(reader)) {
                if (JsonUtil.IsPropertyName(reader, "type")) {
                    type = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "init")) {
                    rate.init = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "interval")) {
                    rate.interval = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "theme")) {
                    rate.theme = JsonUtil.GetValueFloat(reader);
                }
            }
        }
    }

    /// <summary>
    /// Objects get no handling of their own here. Every atk, def or hp anywhere in the section
    /// overwrites pvpRate, so the last value in the section wins.
    /// </summary>
    void LoadPvPRateData(LitJson.JsonReader reader) {
        int num_Brace = 0;
        while (reader.Read()) {
            if (reader.Token == LitJson.JsonToken.ArrayStart) {
                num_Brace++;
            }
            else if (reader.Token == LitJson.JsonToken.ArrayEnd) {
                num_Brace--;

                if (num_Brace == 0)
                    break;
            }
            else if (JsonUtil.IsPropertyToken(reader)) {
                if (JsonUtil.IsPropertyName(reader, "atk")) {
                    pvpRate.atk = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "def")) {
                    pvpRate.def = JsonUtil.GetValueFloat(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "hp")) {
                    pvpRate.hp = JsonUtil.GetValueFloat(reader);
                }
            }
        }
    }

    void LoadPartyBuffData() {
        TextAsset textAsset = AssetBundleLoader.Load("text/data/partyBuffList.txt", typeof(TextAsset)) as TextAsset;

        sPartyBuffData info = null;

        LitJson.JsonReader reader = new LitJson.JsonReader(textAsset.text);
        while (reader.Read()) {
            // Tokens are matched by their enum names as text. Entries are appended at each
            // ObjectEnd in file order, with no check for repeated ids.
            if ("ObjectStart" == reader.Token.ToString()) {
                info = new sPartyBuffData();
            }
            else if ("ObjectEnd" == reader.Token.ToString()) {
                partyBuffList_.Add(info);
            }
            else if ("PropertyName" == reader.Token.ToString()) {
                if (JsonUtil.IsPropertyName(reader, "id")) {
                    info.id = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "name")) {
                    info.name = JsonUtil.GetValue(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "char")) {
                    // char holds up to three comma-separated character ids. Empty pieces are
                    // dropped and pieces after the third are ignored. Example: "12,,40" sets char1
                    // to 12 and char2 to 40 and leaves char3 as it was.
                    string[] chars = JsonUtil.GetValue(reader).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    info.char1 = int.Parse(chars[0]);
                    if (chars.Length > 1)
                        info.char2 = int.Parse(chars[1]);
                    if (chars.Length > 2)
                        info.char3 = int.Parse(chars[2]);
                }
                else if (JsonUtil.IsPropertyName(reader, "type1")) {
                    info.type1 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "type2")) {
                    info.type2 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "type3")) {
                    info.type3 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "type4")) {
                    info.type4 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "value1")) {
                    info.value1 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "value2")) {
                    info.value2 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "value3")) {
                    info.value3 = JsonUtil.GetValueInt(reader);
                }
                else if (JsonUtil.IsPropertyName(reader, "value4")) {
                    info.value4 = JsonUtil.GetValueInt(reader);
                }
            }
        }
    }

    /// <summary>
    /// An unknown level falls back to the level-30 entry through GetMaxLevel(-1), so that entry has
    /// to exist. A giveExp of 0 returns -1. Otherwise the base is scaled by 1.3 while the
    /// experience boost is on, and by 1.5, 2 or 3 for boss types 1 to 3; any other boss type keeps
    /// the base. Example: giveExp 100, boosted, bossType 2 gives 100 * 1.3 * 2 = 260.
    /// </summary>
    public static int GetExp(int level, int bossType) {
        if (!instance.levelTable_.ContainsKey(level)) {
			level = CharacterDataManager.GetMaxLevel(-1);
        }

        sLevelUpData data = instance.levelTable_[level];
        if (data.giveExp == 0) {
            return -1;
        }

        float result = data.giveExp;

        if (SharedData.exp_boosted) {
            result *= 1.3f;
        }

        if (bossType == 1) {
            result *= 1.5f;
        } else if (bossType == 2) {
            result *= 2;
        } else if (bossType == 3) {
            result *= 3;
        }

        return CommonUtil.RoundToInt(result);
    }

    public static int GetMaxExpByLevel(int level) {
        // An unknown level yields 0 rather than throwing.
        if (!instance.levelTable_.ContainsKey(level)) {
            return 0;
        }

        return instance.levelTable_[level].maxExp;
    }

    public static int GetLevel(int exp, int character) {
		// Returns the first level i, from 1 up to one below the character's cap, whose maxExp is
		// still above exp. When exp reaches every such threshold it returns the cap. Each level in
		// that range has to be in levelTable_, since the indexer is used without a check. Example:
		// with a cap of 10, maxExp 100 at level 1 and 250 at level 2, exp 120 returns 2.
		for (int i = 1; i < CharacterDataManager.GetMaxLevel(character); ++i) {
            sLevelUpData data = instance.levelTable_[i];
            if (exp < data.maxExp) {
                return i;
            }
        }

		return CharacterDataManager.GetMaxLevel(character);
    }

    public static bool IsLevelUp(int level, int exp, int character) {
        // True only when exp maps to a level strictly above the one passed in; an equal or lower
        // mapped level gives false.
        if (level < GetLevel(exp, character)) {
            return true;
        }

        return false;
    }

    //캐릭터 객체를 가져온다
    public static GameObject GetCharacterObject(int character, Vector3 position, Quaternion rotation) {     
        // Each call creates a new scene object from the prefab; nothing is cached or pooled here.
        GameObject prefab = GetCharacterPrefab(character);
        GameObject obj = GameObject.Instantiate(prefab, position, rotation) as GameObject;
        return obj;
    }

    //캐릭터 프리팹을 가져온다
    public static GameObject GetCharacterPrefab(int character) {
        // Loads from the Resources folder under "ai/". An unknown id yields an empty name, so the
        // path becomes just "ai/". When nothing loads, a debug error popup names the path and null
        // is returned.
        string prefab_name = GetCharacterPrefabName(character);
        GameObject prefab =  Resources.Load("ai/" + prefab_name) as GameObject;

        if (null == prefab)
        {
            CommonUtil.DebugErrorPopup("[ERROR] ai/" + prefab_name + " is NOT EXIST!");
        }
        return prefab;
    }

    //캐릭터 프리팹의 이름을 가져온다
    public static string GetCharacterPrefabName(int character) {
        string key = character.ToString();

        if (!instance.characterTable_.ContainsKey(key)) {
            return string.Empty;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.prefab;
    }

    //캐릭터의 등급을 가져온다
    public static int GetCharacterGrade(int character) {
        string key = character.ToString();

        // Unknown ids give grade 0, which GetMaxLevel turns into 30 and GetCharacterScore into
        // 1000.
        if (!instance.characterTable_.ContainsKey(key)) {
            return 0;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.grade;
    }
	
	public static int	GetCharacterMaxGrade( int character )
	{
        string key = character.ToString();

        if (!instance.characterTable_.ContainsKey(key)) {
            return 0;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.maxGrade;
	}

	public static int GetCharacterEvolveID( int character ) {
        string key = character.ToString();

        if (!instance.characterTable_.ContainsKey(key)) {
            return 0;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.evolveID;
	}

    public static string GetCharacterName(int character) {
        string key = character.ToString();

        if (!instance.characterTable_.ContainsKey(key)) {
            // Unknown ids give the literal "Unknown" instead of an empty string.
            return "Unknown";
        }

        sCharacterData data = instance.characterTable_[key];
        return data.name;
    }

    public static int GetCharacterPrice(int character) {
        // The price depends only on grade. The indexer needs a price row for that grade, including
        // grade 0 for ids not in the character table.
        int key = GetCharacterGrade(character);
        return instance.priceTable_[key];
    }

    public static AttackType GetAttackType(int character) {
        string key = character.ToString();
        // Unknown ids report the Defense attack type, which also picks which status rows
        // GetStatusData reads for them.
        if (!instance.characterTable_.ContainsKey(key)) {
            return AttackType.Defense;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.attackType;
    }

    private static float GetCharacterAtkDelay(int character, CharacterType charType) {
        string key = character.ToString();
        // Unknown ids give 0 delay and 0 crit. Known ids read the slot of the requested
        // CharacterType.
        if (!instance.characterTable_.ContainsKey(key)) {
            return 0;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.atkDelay[(int)charType];
    }

    private static float GetCharacterCriRate(int character, CharacterType charType) {
        string key = character.ToString();
        if (!instance.characterTable_.ContainsKey(key)) {
            return 0;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.criRate[(int)charType];
    }

    private static float GetCharacterAtkScale(int character, CharacterType charType = CharacterType.Player) {
        string key = character.ToString();
        // The scale getters return 1 for unknown ids, so multiplying a base stat by them changes
        // nothing.
        if (!instance.characterTable_.ContainsKey(key)) {
            return 1f;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.atkScale[(int)charType];
    }

    private static float GetCharacterHPScale(int character, CharacterType charType = CharacterType.Player) {
        string key = character.ToString();
        if (!instance.characterTable_.ContainsKey(key)) {
            return 1f;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.hpScale[(int)charType];
    }

    private static float GetCharacterDefScale(int character, CharacterType charType = CharacterType.Player) {
        string key = character.ToString();
        if (!instance.characterTable_.ContainsKey(key)) {
            return 1f;
        }

        sCharacterData data = instance.characterTable_[key];
        return data.defScale[(int)charType];
    }

    /// <summary>
    /// Direct table lookup, without character scales or bonuses. It returns a clone so callers can
    /// change the result without altering the shared row. A missing row is logged and replaced by
    /// hp, def and atk of 1.
    /// </summary>
    public static sStatusData GetStatusData(int level, int grade, AttackType statusType) {
        string key = GetStatusKey(level, grade, statusType);

        sStatusData statusData = null;
        if (!instance.statusTable_.ContainsKey(key)) {
			Debug.Log(string.Format("status doesn't exist : level({0}), grade({1})", level, grade));
            statusData = new sStatusData();
            statusData.hp = statusData.def = statusData.atk = 1;
        } else {
            statusData = (sStatusData)instance.statusTable_[key].Clone();
        }

        return statusData;
    }

    public static void GetStatusData(int csn, int character, int level, CharacterType characterType, ref CharacterStatus status, bool isEnemy = false) {
        // Copies the computed row into the live status, with hp and maxhp both set to the full
        // value. Critical is the row's crit plus the character's own crit rate for this
        // CharacterType; attack delay comes from the character row alone.
        sStatusData data = GetStatusData(csn, character, level, characterType, isEnemy);
        status.maxhp = status.hp = data.hp;
        status.atk = data.atk;
        status.def = data.def;
        status.level = level;
        status.atk_delay = CharacterDataManager.GetCharacterAtkDelay(character, characterType);
        status.critical = data.cri + CharacterDataManager.GetCharacterCriRate(character, characterType);
        status.atk_speed = data.atk_speed;
        status.criticalDamage = data.criDamage;
        status.dodge = data.dodge;
        status.penetration = data.penetration;
        status.tenacity = data.tenacity;
        status.base_move_speed = data.base_move_speed;
    }

    public static sStatusData GetStatusData(int csn, int character, int level, CharacterType characterType = CharacterType.Player, bool isEnemy = false) {
        // Item boxes (ids 9999 and 9998) skip every table. They get zero attack and defence and 1
        // to 4 hp, because Random.Range with ints excludes its upper bound.
        if (CharacterDataManager.IsItemBox(character)) {
            sStatusData rslt = new sStatusData();
            rslt.atk = rslt.def = 0;
            rslt.hp = Random.Range(1, 5);	// 1hit...
            rslt.cri = 0f;
            rslt.atk_speed = 1f;
            rslt.criDamage = 0f;
            rslt.dodge = 0f;
            rslt.penetration = 0f;
            rslt.tenacity = 0f;
            rslt.base_move_speed = 1f;
            return rslt;
        }

        // The layers below run in a fixed order because flat equipment adds and percentage
        // multipliers do not commute. The order is: base row, growth scales, enchant, item or
        // enemy buffs, party buffs, equipment, and finally the PvP rate.
        int grade = CharacterDataManager.GetCharacterGrade(character);
        AttackType attackType = CharacterDataManager.GetAttackType(character);
        string key = GetStatusKey(level, grade, attackType);

        sStatusData statusData = null;
        if (!instance.statusTable_.ContainsKey(key)) {
			Debug.Log(string.Format("status doesn't exist : level({0}), grade({1})", level, grade));
            statusData = new sStatusData();
            statusData.hp = statusData.def = statusData.atk = 1;
        } else {
            // The clone keeps table rows untouched. The growth scales then round each stat; for
            // example, base atk 200 with an atk scale of 1.25 becomes 250.
            statusData = (sStatusData)instance.statusTable_[key].Clone();

            // PlayerData 성장치 적용.
            statusData.hp  = CommonUtil.RoundToInt(statusData.hp  * GetCharacterHPScale (character, characterType));
            statusData.atk = CommonUtil.RoundToInt(statusData.atk * GetCharacterAtkScale(character, characterType));
            statusData.def = CommonUtil.RoundToInt(statusData.def * GetCharacterDefScale(character, characterType));

            // Player bonuses need a record; a csn of -1 keeps only the scaled base. When isEnemy
            // is set, the record comes from the enemy's character list.
            if (csn != -1 && characterType == CharacterType.Player) {
                CharacterData data;
                if (isEnemy) {
                    data = FriendManager.instance.GetEnemyCharacterData(csn);
                }
                else {
                    data = FriendManager.instance.GetMyCharacterData(csn);
                }
                ApplyEnchantStatus(data, ref statusData);
				// Own characters get item boosts. They get party buffs only in game, or when the
				// csn sits in one of the three party slots. Enemy characters instead get
				// multipliers from the enemy's party buff choices.
				if (!isEnemy) {
					ApplyItemStatus(ref statusData);
					if ( CommonUtil.IsInGame() || IsUsingCharacter(csn)) {
						ApplyPartyBuffStatus(ref statusData);
					}
				}
				else {
					ApplyEnemyBuffStatus(ref statusData);
				}
                ApplyEquipmentStatus(data, ref statusData);

                // The PvP rate is applied last, and only in PvP mode while in game, so out-of-game
                // views show stats without it.
                if (SharedData.GetGameMode() == GameMode.PvP && CommonUtil.IsInGame()) {
                    ApplyPvPRateStatus(data.strategyType, ref statusData);
                }
            } else if (characterType != CharacterType.Player) {
                if (SharedData.GetGameMode() == GameMode.Normal) {
                    ApplyThemeRateStatus(key, SharedData.stageIndex, ref statusData);
                } else if (SharedData.GetGameMode() == GameMode.Survivor) {
                    ApplySurvivorRateStatus(LevelRoundData.instance.GetCurrentRound(), ref statusData);
                }
            }
        }

        return statusData;
    }

	/// <summary>
	/// Same pipeline for the player's own characters, except item and party buffs are always
	/// applied. There is no enemy handling and no PvP rate.
	/// </summary>
	public static sStatusData GetStatusRawData(long csn, int character, int level, CharacterType characterType = CharacterType.Player) {
		int grade = CharacterDataManager.GetCharacterGrade(character);
		AttackType attackType = CharacterDataManager.GetAttackType(character);
		string key = GetStatusKey(level, grade, attackType);
		
		sStatusData statusData = null;
		if (!instance.statusTable_.ContainsKey(key)) {
			Debug.Log(string.Format("status doesn't exist : level({0}), grade({1})", level, grade));
			statusData = new sStatusData();
            statusData.hp = statusData.def = statusData.atk = 1;
		} else {
			statusData = (sStatusData)instance.statusTable_[key].Clone();
			
			// PlayerData 성장치 적용.
			statusData.hp  = CommonUtil.RoundToInt(statusData.hp  * GetCharacterHPScale (character, characterType));
			statusData.atk = CommonUtil.RoundToInt(statusData.atk * GetCharacterAtkScale(character, characterType));
			statusData.def = CommonUtil.RoundToInt(statusData.def * GetCharacterDefScale(character, characterType));
			
			if (csn != -1 && characterType == CharacterType.Player) {
				CharacterData data = FriendManager.instance.GetMyCharacterData(csn);
				ApplyEnchantStatus(data, ref statusData);
				ApplyItemStatus(ref statusData);
				ApplyPartyBuffStatus(ref statusData);
				ApplyEquipmentStatus(data, ref statusData);

			} else if (characterType != CharacterType.Player) {
				if (SharedData.GetGameMode() == GameMode.Normal) {
					ApplyThemeRateStatus(key, SharedData.stageIndex, ref statusData);
				} else if (SharedData.GetGameMode() == GameMode.Survivor) {
					ApplySurvivorRateStatus(LevelRoundData.instance.GetCurrentRound(), ref statusData);
				}
			}
		}

		return statusData;
	}


    public static sStatusRate GetBossRateData(int bossType, GameMode mode) {
        // Combines mode and type the same way LoadBossRateData built its keys. Example: type 1 in
        // a mode whose value is 3 looks up 30001. A pair that was not loaded gets 1 for each stat.
        bossType += ((int)mode * 10000);
        if (!instance.bossRateTable_.ContainsKey(bossType)) {
            return new sStatusRate() { hp = 1f, def = 1f, atk = 1f };
        }

        return instance.bossRateTable_[bossType];
    }

    public static sStatusRate GetThemeRateData(int stageIndex) {
        // Example: stageIndex 30012 selects theme 3. An unknown theme gives 0 for each stat, which
        // adds nothing in ApplyThemeRateStatus.
        int themeType = stageIndex / 10000;
        if (!instance.themeRateTable_.ContainsKey(themeType)) {
            return new sStatusRate() { hp = 0f, def = 0f, atk = 0f };
        }

        return instance.themeRateTable_[themeType];
    }
 
    public static sSurvivorRate GetSurvivorRateData(string type) {
        // An unknown type falls back to init 0.8 and interval 0.01.
        if (!instance.survivorRateTable_.ContainsKey(type)) {
            return new sSurvivorRate() { init = 0.8f, interval = 0.01f };
        }

        return instance.survivorRateTable_[type];
    }

    public static sStatusRate GetPvPRateData() {
        return instance.pvpRate;
    }
 
    /// <summary>
    /// Uses only the record's enchant level; the record has to be non-null.
    /// </summary>
    private static void ApplyEnchantStatus(CharacterData data, ref sStatusData status) {
        ApplyEnchantStatus(data.enchant_lv, ref status);
    }

    /// <summary>
    /// Above MAX_ULTIMATE_ENCHANT_LEVEL all three stats become 0. Otherwise each gains 3% per
    /// level, rounded: at level 5, hp 1000 becomes 1150. Level 0 leaves the values as they were.
    /// </summary>
    public static void ApplyEnchantStatus(int enchant_lv, ref sStatusData status) {

        // 엔첸트 초과특화 무력화
        if (enchant_lv > MAX_ULTIMATE_ENCHANT_LEVEL) {
            status.hp = 0;
            status.atk = 0;
            status.def = 0;
        } else {
            status.hp = CommonUtil.RoundToInt(status.hp * (1f + 0.03f * (enchant_lv)));
            status.atk = CommonUtil.RoundToInt(status.atk * (1f + 0.03f * (enchant_lv)));
            status.def = CommonUtil.RoundToInt(status.def * (1f + 0.03f * (enchant_lv)));
        }
    }

    /// <summary>
    /// The four slots are applied in a fixed order, then set bonuses for the weapon and armor pair
    /// and the necklace and ring pair. Because rate lines multiply what came before, this order
    /// affects the result.
    /// </summary>
    private static void ApplyEquipmentStatus(CharacterData data, ref sStatusData status) {
        ApplyEquipmentStatus(data.weapon_item_id, ref status);
        ApplyEquipmentStatus(data.armor_item_id, ref status);
        ApplyEquipmentStatus(data.necklace_item_id, ref status);
        ApplyEquipmentStatus(data.ring_item_id, ref status);

        ApplyEquipmentSetStatus(data.weapon_item_id, data.armor_item_id, ref status);
        ApplyEquipmentSetStatus(data.necklace_item_id, data.ring_item_id, ref status);
    }

    /// <summary>
    /// An id with no equip data, such as an empty slot, changes nothing. Otherwise both of the
    /// item's ability lines are applied in order.
    /// </summary>
    private static void ApplyEquipmentStatus(int item_id, ref sStatusData status) {
        EquipData data = EquipDataManager.GetEquipData(item_id);
        if (data != null) {
            ApplyEquipmentStatus(data.type1, data.value1, ref status);
            ApplyEquipmentStatus(data.type2, data.value2, ref status);
        }
    }

    /// <summary>
    /// A set bonus applies only when both pieces share a set id other than 0. Each pair is checked
    /// on its own, so one character can receive two set bonuses.
    /// </summary>
    private static void ApplyEquipmentSetStatus(int item_id_1, int item_id_2, ref sStatusData status) {
        int set_id_1 = EquipDataManager.GetSetId(item_id_1);
        int set_id_2 = EquipDataManager.GetSetId(item_id_2);

        if (set_id_1 != 0 && set_id_1 == set_id_2) {
            SetAbilData setData = EquipDataManager.GetSetData(set_id_1);
            if (setData != null) {
                ApplyEquipmentStatus(setData.type1, setData.value1, ref status);
                ApplyEquipmentStatus(setData.type2, setData.value2, ref status);
            }
        }
    }

    // v=value
    private static void ApplyEquipmentStatus(EquipAbilityType type, int v, ref sStatusData status) {
        // Flat types add v to atk, def or hp. Percent types use v / 100: v 15 adds 0.15 to crit,
        // and ATK_RATE with v 15 turns atk 200 into 230. ALL scales hp, atk and def together.
        // Unlisted types change nothing.
        switch (type) {
        case EquipAbilityType.ATK:
            status.atk += v;
            break;
        case EquipAbilityType.DEF:
            status.def += v;
            break;
        case EquipAbilityType.HP:
            status.hp += v;
            break;
        case EquipAbilityType.CRI:
            status.cri += (v * 0.01f);
            break;
        case EquipAbilityType.ATKSPEED:
            status.atk_speed += (v * 0.01f);
            break;
        case EquipAbilityType.CRIDAMAGE:
            status.criDamage += (v * 0.01f);
            break;
        case EquipAbilityType.DODGE:
            status.dodge += (v * 0.01f);
            break;
        case EquipAbilityType.TENACITY:
            status.tenacity += (v * 0.01f);
            break;
        case EquipAbilityType.PENETRATION:
            status.penetration += (v * 0.01f);
            break;
        case EquipAbilityType.ATK_RATE:
            status.atk = CommonUtil.RoundToInt(status.atk * (1f + (v * 0.01f)));
            break;
        case EquipAbilityType.DEF_RATE:
            status.def = CommonUtil.RoundToInt(status.def * (1f + (v * 0.01f)));
            break;
        case EquipAbilityType.HP_RATE:
            status.hp = CommonUtil.RoundToInt(status.hp * (1f + (v * 0.01f)));
            break;
        case EquipAbilityType.ALL:
            status.hp = CommonUtil.RoundToInt(status.hp * (1f + (v * 0.01f)));
            status.atk = CommonUtil.RoundToInt(status.atk * (1f + (v * 0.01f)));
            status.def = CommonUtil.RoundToInt(status.def * (1f + (v * 0.01f)));
            break;
        case EquipAbilityType.MOVESPEED:
            status.base_move_speed += (v * 0.01f);
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// DEF boosts raise hp and def, and ATK boosts raise atk and add the same fraction to crit. In
    /// PvP the small and large bonuses drop from 0.05 and 0.1 to 0.02 and 0.03. The checked DEF_5
    /// or ATK_5 item and the per-mode boost item add together: outside PvP, DEF_5 checked plus a
    /// DEF_10 boost gives hp and def times 1.15.
    /// </summary>
    public static void ApplyItemStatus(ref sStatusData status) {
        // 특화전은 효과 재조정
        float attack_mul = 1f;
        float defense_mul = 1f;
        float param_mul = 1f;
        float cri_add = 0f;

        float atk_def_add = 0.05f;
        float atk_def_add_large = 0.1f;

        if( SharedData.GetGameMode() == GameMode.PvP ) {
            atk_def_add = 0.02f;
            atk_def_add_large = 0.03f;
        }

        // Stage Event Items... 에픽 아티팩트... 포신정제기 ... 특화강화 5%
        if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.DEF_5)) {
            param_mul += atk_def_add;
            defense_mul += atk_def_add;
        }

        if (SharedData.CheckItemInfo(ONESHOT_ITEM_TYPE.ATK_5)) {
            attack_mul += atk_def_add;
            cri_add += atk_def_add;
        }

        // 게임모드에 따른 ITEM_TYPE...
        int boost_type = FriendManager.instance.myData.randomitemid;
        if( SharedData.GetGameMode() == GameMode.PvP ) {
            boost_type = FriendManager.instance.myData.pvprandomitemid;
        }
        if( SharedData.GetGameMode() == GameMode.Boss ) {
            boost_type = FriendManager.instance.myData.bossrandomitemid;
        }

        // 인게임 아이템 리스트에 표시되는 순서대로 적용
        switch ((ONESHOT_ITEM_TYPE)boost_type)
        {
            case ONESHOT_ITEM_TYPE.DEF_5:
                param_mul += atk_def_add;
                defense_mul += atk_def_add;
                break;
            case ONESHOT_ITEM_TYPE.DEF_10:
                param_mul += atk_def_add_large;
                defense_mul += atk_def_add_large;
                break;
            case ONESHOT_ITEM_TYPE.ATK_5:
                attack_mul += atk_def_add;
                cri_add += atk_def_add;
                break;
            case ONESHOT_ITEM_TYPE.ATK_10:
                attack_mul += atk_def_add_large;
                cri_add += atk_def_add_large;
                break;
            default:
                break;
        }

        status.hp = CommonUtil.RoundToInt(status.hp * param_mul);
        status.atk = CommonUtil.RoundToInt(status.atk * attack_mul);
        status.def = CommonUtil.RoundToInt(status.def * defense_mul);
        status.cri += cri_add;
    }

    /// <summary>
    /// Each buff whose IsApplied returns true adds its four type and value lines through the
    /// equipment ability switch, so buffs follow the same flat and percent rules. Several active
    /// buffs stack in list order.
    /// </summary>
    public static void ApplyPartyBuffStatus(ref sStatusData status) {
        foreach(sPartyBuffData data in instance.partyBuffList_) {
            if( data.IsApplied()) {
				ApplyEquipmentStatus((EquipAbilityType)data.type1, data.value1, ref status);
				ApplyEquipmentStatus((EquipAbilityType)data.type2, data.value2, ref status);
				ApplyEquipmentStatus((EquipAbilityType)data.type3, data.value3, ref status);
				ApplyEquipmentStatus((EquipAbilityType)data.type4, data.value4, ref status);
            }
        }
    }

	/// <summary>
	/// Adds fractions to the caller's values rather than replacing them. Two independent switches
	/// read the player's two party buff slots. Example: GRADE5_3 with SUPPORT_2 adds 0.07 to atk,
	/// 0.05 to hp, 0.02 to def and 0.02 to cri.
	/// </summary>
	public static void CalcPartyBuff(ref float atk, ref float def, ref float hp, ref float cri) {
        switch (FriendManager.instance.myData.partyBuff1) {
            case PARTY_BUFF.GRADE6_3:
                atk += 0.06f;
                hp += 0.03f;
                break;
            case PARTY_BUFF.GRADE6_2:
                atk += 0.06f;
                break;
            case PARTY_BUFF.GRADE5_3:
                atk += 0.05f;
                hp += 0.03f;
                break;
            case PARTY_BUFF.GRADE5_2:
                atk += 0.05f;
                break;
            case PARTY_BUFF.GRADE4_3:
                atk += 0.04f;
                hp += 0.02f;
                break;
            case PARTY_BUFF.GRADE4_2:
                atk += 0.04f;
                break;
            case PARTY_BUFF.GRADE3_3:
                atk += 0.03f;
                hp += 0.02f;
                break;
            case PARTY_BUFF.GRADE3_2:
                atk += 0.03f;
                break;
            case PARTY_BUFF.GRADE2_3:
                atk += 0.02f;
                hp += 0.01f;
                break;
            case PARTY_BUFF.GRADE2_2:
                atk += 0.02f;
                break;
            case PARTY_BUFF.GRADE1_3:
                atk += 0.01f;
                hp += 0.01f;
                break;
            case PARTY_BUFF.GRADE1_2:
                atk += 0.01f;
                break;
            default:
                break;
        }

        switch (FriendManager.instance.myData.partyBuff2) {
            case PARTY_BUFF.ATK_2:
                atk += 0.02f;
                break;
            case PARTY_BUFF.ATK_3:
                atk += 0.03f;
                cri += 0.01f;
                break;
            case PARTY_BUFF.DEF_2:
                def += 0.02f;
                break;
            case PARTY_BUFF.DEF_3:
                def += 0.03f;
                cri += 0.01f;
                break;
            case PARTY_BUFF.COMPLEX_2:
                atk += 0.02f;
                def += 0.02f;
                break;
            case PARTY_BUFF.COMPLEX_3:
                atk += 0.03f;
                def += 0.03f;
                break;
            case PARTY_BUFF.SUPPORT_2:
                atk += 0.02f;
                def += 0.02f;
                hp += 0.02f;
                cri += 0.02f;
                break;
            case PARTY_BUFF.SUPPORT_3:
                atk += 0.03f;
                def += 0.03f;
                hp += 0.03f;
                cri += 0.03f;
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// Uses the same fractions as CalcPartyBuff, but for the enemy's buff slots, and applies them
	/// at once, with hp taking param_mul. Example: enemy GRADE4_3 with ATK_3 multiplies atk by 1.07
	/// and hp by 1.02 and adds 0.01 to crit.
	/// </summary>
	public static void ApplyEnemyBuffStatus(ref sStatusData status) {
        float param_mul = 1f;
        float attack_mul = 1f;
        float defense_mul = 1f;
        float cri_add = 0f;

        switch (FriendManager.instance.enemyData.partyBuff1) {
            case PARTY_BUFF.GRADE6_3:
				attack_mul += 0.06f;
                param_mul += 0.03f;
                break;
            case PARTY_BUFF.GRADE6_2:
				attack_mul += 0.06f;
                break;
            case PARTY_BUFF.GRADE5_3:
				attack_mul += 0.05f;
                param_mul += 0.03f;
                break;
            case PARTY_BUFF.GRADE5_2:
				attack_mul += 0.05f;
                break;
            case PARTY_BUFF.GRADE4_3:
				attack_mul += 0.04f;
                param_mul += 0.02f;
                break;
            case PARTY_BUFF.GRADE4_2:
				attack_mul += 0.04f;
                break;
            case PARTY_BUFF.GRADE3_3:
				attack_mul += 0.03f;
                param_mul += 0.02f;
                break;
            case PARTY_BUFF.GRADE3_2:
				attack_mul += 0.03f;
                break;
            case PARTY_BUFF.GRADE2_3:
				attack_mul += 0.02f;
                param_mul += 0.01f;
                break;
            case PARTY_BUFF.GRADE2_2:
				attack_mul += 0.02f;
                break;
            case PARTY_BUFF.GRADE1_3:
				attack_mul += 0.01f;
                param_mul += 0.01f;
                break;
            case PARTY_BUFF.GRADE1_2:
				attack_mul += 0.01f;
                break;
            default:
                break;
        }

        switch (FriendManager.instance.enemyData.partyBuff2) {
            case PARTY_BUFF.ATK_2:
				attack_mul += 0.02f;
                break;
            case PARTY_BUFF.ATK_3:
				attack_mul += 0.03f;
                cri_add += 0.01f;
                break;
            case PARTY_BUFF.DEF_2:
                defense_mul += 0.02f;
                break;
            case PARTY_BUFF.DEF_3:
                defense_mul += 0.03f;
                cri_add += 0.01f;
                break;
            case PARTY_BUFF.COMPLEX_2:
				attack_mul += 0.02f;
                defense_mul += 0.02f;
                break;
            case PARTY_BUFF.COMPLEX_3:
				attack_mul += 0.03f;
                defense_mul += 0.03f;
                break;
            case PARTY_BUFF.SUPPORT_2:
				attack_mul += 0.02f;
                defense_mul += 0.02f;
                param_mul += 0.02f;
                cri_add += 0.02f;
                break;
            case PARTY_BUFF.SUPPORT_3:
				attack_mul += 0.03f;
                defense_mul += 0.03f;
                param_mul += 0.03f;
                cri_add += 0.03f;
                break;
            default:
                break;
        }

		status.hp = CommonUtil.RoundToInt(status.hp * param_mul);
		status.atk = CommonUtil.RoundToInt(status.atk * attack_mul);
		status.def = CommonUtil.RoundToInt(status.def * defense_mul);
		status.cri += cri_add;
	}

    /// <summary>
    /// The loaded PvP rate scales all three stats, and the matching strategy gets an extra factor
    /// of 1.1 on one of them. Example: atk 500, PvP atk rate 0.8 and the Attack strategy give 500 *
    /// 0.8 * 1.1 = 440. Other strategy values use only the loaded rate.
    /// </summary>
    public static void ApplyPvPRateStatus(StrategyType strategyType, ref sStatusData status) {
        float atkMultiplier = 1f;
        float defMultiplier = 1f;
        float hpMultiplier = 1f;

        switch (strategyType) {
            case StrategyType.Attack:
                atkMultiplier = 1.1f;
                break;
            case StrategyType.Defense:
                defMultiplier = 1.1f;
                break;
            case StrategyType.Support:
                hpMultiplier = 1.1f;
                break;
        }

        status.atk = CommonUtil.RoundToInt(status.atk * instance.pvpRate.atk * atkMultiplier);
        status.def = CommonUtil.RoundToInt(status.def * instance.pvpRate.def * defMultiplier);
        status.hp = CommonUtil.RoundToInt(status.hp * instance.pvpRate.hp * hpMultiplier);
    }

    /// <summary>
    /// The bonus is computed from the unscaled table row for key, not from the current status, and
    /// then added on top. Example: row atk 200 with theme atk 0.5 adds 100. The callers reach this
    /// only in the branch where key was found, which keeps the indexer from throwing.
    /// </summary>
    public static void ApplyThemeRateStatus(string key, int stageIndex, ref sStatusData status) {
        sStatusData data = instance.statusTable_[key];

        int themeType = stageIndex / 10000;
        sStatusRate themeRate;

        if (!instance.themeRateTable_.ContainsKey(themeType)) {
            themeRate = new sStatusRate();
            themeRate.atk = themeRate.def = themeRate.hp = 0f;
        } else {
            themeRate = instance.themeRateTable_[themeType];
        }

        status.atk += CommonUtil.RoundToInt(data.atk * themeRate.atk);
        status.def += CommonUtil.RoundToInt(data.def * themeRate.def);
        status.hp += CommonUtil.RoundToInt(data.hp * themeRate.hp);
    }

    /// <summary>
    /// Each stat's multiplier is init + round * interval + (round / 5) * theme, where round / 5 is
    /// integer division. Example: round 12 with init 0.8, interval 0.01 and theme 0 gives 0.92.
    /// </summary>
    public static void ApplySurvivorRateStatus(int round, ref sStatusData status) {
        sSurvivorRate atkRate = CharacterDataManager.GetSurvivorRateData("atk");
        sSurvivorRate defRate = CharacterDataManager.GetSurvivorRateData("def");
        sSurvivorRate hpRate = CharacterDataManager.GetSurvivorRateData("hp");

        int themeTurn = round / 5;

        status.atk = CommonUtil.RoundToInt(status.atk * (atkRate.init + (round * atkRate.interval) + (themeTurn * atkRate.theme)));
        status.def = CommonUtil.RoundToInt(status.def * (defRate.init + (round * defRate.interval) + (themeTurn * defRate.theme)));
        status.hp = CommonUtil.RoundToInt(status.hp * (hpRate.init + (round * hpRate.interval) + (themeTurn * hpRate.theme)));
    }

    public static int GetCharacterScore(int character) {
        // Grades 1, 2 and 3 score 100, 200 and 500; every other grade, including 0 for unknown
        // ids, scores 1000.
        int grade = GetCharacterGrade(character);

        if (grade == 1) {
            return 100;
        } else if (grade == 2) {
            return 200;
        } else if (grade == 3) {
            return 500;
        }
        return 1000;
    }

    public static int GetCharacterScore(int character, int round) {
        // All integer arithmetic: round 3 gives 45 / 2 = 22, plus the grade score.
        int score = (round * round * 5 / 2) + GetCharacterScore(character);
        return score;
    }

    public static int GetCharacterCoin(int character) {
        // The coin value is simply the grade, so unknown ids give 0.
        int coin = GetCharacterGrade(character);
        return coin;
    }

    /// <summary>
    /// Outside Survivor, coin = 1 + boss coin + round offset * map coin * 0.1 / 110, rounded. In
    /// Survivor, coin = round² * 0.1 / 20 + grade, rounded. The event percentage then scales the
    /// result. Example: stage 20005, bossType 1 and a round offset of 50 give 1 + 10 + 50 * 40 *
    /// 0.1 / 110 ≈ 12.8, so 13; with event_coin 20 that becomes 15.6, so 16.
    /// </summary>
    public static int GetCoin(int characterId, int bossType, int round) {
        int coin = 0;
        if (SharedData.GetGameMode() != GameMode.Survivor) {
            int baseValue = 1;
            float divideValue = 110f;
            float multiplyValue = 0.1f;

            int bossCoin = 0;
            if (bossType == 1) {
                bossCoin = 10;
            } else if (bossType == 2) {
                bossCoin = 15;
            } else if (bossType == 3) {
                bossCoin = 30;
            }

            int mapCoin = 0;
            if (SharedData.stageIndex / 10000 == 1) {
                mapCoin = 35;
            } else if (SharedData.stageIndex / 10000 == 2) {
                mapCoin = 40;
            } else if (SharedData.stageIndex / 10000 == 3) {
                mapCoin = 43;
            } else if (SharedData.stageIndex / 10000 == 4) {
                mapCoin = 44;
            } else if (SharedData.stageIndex / 10000 == 5) {
                mapCoin = 45;
            } else if (SharedData.GetGameMode() == GameMode.Hell || SharedData.stageIndex / 10000 == 6) {
                mapCoin = 25;
            } else if (SharedData.IsEventStage()) {
				mapCoin = 30;
			}

            int rd_offset = CommonUtil.GetRoundOffset();
            coin = CommonUtil.RoundToInt(baseValue + bossCoin + (rd_offset * mapCoin * multiplyValue / divideValue));
        } else {
            int characterBaseValue = GetCharacterCoin(characterId);

            float characterDivideValue = 20f;
            float characterMultiplyValue = 0.1f;
            // Example: round 20 with a grade-3 character gives 400 * 0.1 / 20 + 3 = 5.
            coin = CommonUtil.RoundToInt(round * round * characterMultiplyValue / characterDivideValue + characterBaseValue);
        }

        return CommonUtil.RoundToInt(coin * (1 + (SharedData.event_coin/100f)));
    }

    static string GetStatusKey(int level, int grade, AttackType statusType) {
        // Example: level 12, grade 3 and a type value of 1 give "1231". Keys stay distinct only
        // while grade and type each fit in one digit.
        return ((level * 100) + (grade * 10) + (int)statusType).ToString();
    }

    /// <summary>
    /// A non-positive damageMul returns its magnitude as a fixed amount and skips the random roll.
    /// Otherwise damage is a random float between 1.8 and 2.2 times (atk - def), each end raised by
    /// the hitter's level. A critical multiplies by 2 + criticalDamage, then damageMul applies.
    /// Example: atk 100, def 40 and level 5 give a range from 113 to 137. When a bound falls to 1
    /// or less, a floor takes over: 2 for the low end, and 2 plus the level for the high end.
    /// </summary>
    public static int GetDamage(CharacterStatus hitterStatus, CharacterStatus targetStatus, HitData hitData) {
        if (hitData.damageMul <= 0f) {
            return CommonUtil.RoundToInt(-1f * hitData.damageMul);
        }

        float minValue = (hitterStatus.atk - targetStatus.def) * 1.8f;
        if (minValue <= 1f) {
            minValue = 2f;
        } else {
            minValue += hitterStatus.level;
        }

        float maxValue = (hitterStatus.atk - targetStatus.def) * 2.2f;
        if (maxValue <= 1f) {
            maxValue = 2f + hitterStatus.level;
        } else {
            maxValue += hitterStatus.level;
        }

		float result = Random.Range(minValue, maxValue);
        if (hitData.isCritical) {
			result = result * (2f + hitterStatus.criticalDamage);
        }

        result *= hitData.damageMul;
        return CommonUtil.RoundToInt(result);
    }

    /// <summary>
    /// These ids are treated as item boxes by GetStatusData.
    /// </summary>
    public static bool IsItemBox(int character) {
        return character == 9999 || character == 9998;
    }

    public static bool IsGiftBox(int character) {
        return character == 9001;
    }

    public static bool IsBox(int character) {
        return IsItemBox(character) || IsGiftBox(character);
    }

	/// <summary>
	/// The id has to be in the table; IsHidden uses the indexer without a check.
	/// </summary>
	public static bool IsHidden(int character) {
		return IsHidden(character.ToString());
	}

	public static bool IsHidden(string character) {
		sCharacterData data = instance.characterTable_[character];
		return data.isHidden;
	}

	public static bool IsEventMob(int character) {
		return (character >= 2000 && character < 3000);
	}

	/// <summary>
	/// Keeps non-hidden ids in the range from end - num up to but not including end. Crystal covers
	/// 0 to 999, each later theme covers 100 ids, and Event covers only 2000 to 2099, narrower than
	/// GetCharacterTheme's 2000 to 3999. Any other theme, such as None, keeps end 0 and matches
	/// only negative ids.
	/// </summary>
	public static List<int> GetCharacterListByTheme(CharacterTheme theme) {
        int end = 0;
        int num = 100;
        switch (theme) {
            case CharacterTheme.Crystal:
                num = 1000;
				end = 1000;
                break;
            case CharacterTheme.Nature:
                end = 1100;
                break;
            case CharacterTheme.Water:
                end = 1200;
                break;
            case CharacterTheme.Darkness:
                end = 1300;
                break;
            case CharacterTheme.Fire:
                end = 1400;
                break;
            case CharacterTheme.Star:
                end = 1500;
                break;
			case CharacterTheme.Hero:
				end = 1600;
				break;
			case CharacterTheme.Event:
				end = 2100;
				break;
        }

        List<int> characters = new List<int>();
        foreach (string key in instance.characterTable_.Keys) {
			int character = int.Parse(key);
			if (instance.characterTable_[key].isHidden)
				continue;

            if (character >= end - num && character < end) {
                characters.Add(character);
            }
        }

        return characters;
    }

    /// <summary>
    /// Returns non-hidden ids with exactly this grade, in the table's enumeration order.
    /// </summary>
    public static List<int> GetCharacterListByGrade(int grade) {
        List<int> characters = new List<int>();
        foreach (string key in instance.characterTable_.Keys) {
            int character = int.Parse(key);
			sCharacterData data = instance.characterTable_[key];
			if (data.isHidden)
				continue;

			if (data.grade == grade) {
                characters.Add(character);
            }
        }

        return characters;
    }

    public static int[] GetCharacterArrayByTheme(CharacterTheme theme) {
        List<int> list = GetCharacterListByTheme(theme);
        return list.ToArray();
    }

    /// <summary>
    /// Ids from 1600 to 1999, ids of 4000 and above, and negative ids all map to None.
    /// </summary>
    public static CharacterTheme GetCharacterTheme(int characterIdx) {
        if (0 <= characterIdx && characterIdx < 1000) {
            return CharacterTheme.Crystal;
        } else if (1000 <= characterIdx && characterIdx < 1100) {
            return CharacterTheme.Nature;
        } else if (1100 <= characterIdx && characterIdx < 1200) {
            return CharacterTheme.Water;
        } else if (1200 <= characterIdx && characterIdx < 1300) {
            return CharacterTheme.Darkness;
        } else if (1300 <= characterIdx && characterIdx < 1400) {
            return CharacterTheme.Fire;
        } else if (1400 <= characterIdx && characterIdx < 1500) {
            return CharacterTheme.Star;
        } else if (1500 <= characterIdx && characterIdx < 1600) {
            return CharacterTheme.Hero;
		} else if (2000 <= characterIdx && characterIdx < 4000) {
			return CharacterTheme.Event;
		}

        return CharacterTheme.None;
    }

    /// <summary>
    /// Each pass picks a position in the table's key order and walks the keys to find that id. The
    /// pick is skipped when the id is hidden, a box, 1500 or above, or already chosen. The loop
    /// runs until count distinct ids are found, so count must not exceed the number of eligible
    /// ids.
    /// </summary>
    public static List<int> GetRandomCharacterIds(int count) {
        List<int> list = new List<int>();
        while (list.Count < count) {
            int index = Random.Range(0, instance.characterTable_.Count - 1);
            foreach (string key in instance.characterTable_.Keys) {
                if (index-- == 0) {
                    index = int.Parse(key);
                    break;
                }
            }

            if (IsHidden(index)) {
                continue;
            }

            if (IsBox(index)) {
                continue;
            }

			// HERO 등급(index)의 정보가 있으나 히어로 테마가 오픈되지 않을 경우 continue
			if (index >= 1500) {
				continue;
			}

            int finder = list.FindIndex(x => x == index);
            if (finder < 0) {
                list.Add(index);
            }
        }

        return list;
    }
	
	/// <summary>
	/// Collects every non-hidden, non-box id below 1500 whose grade lies in the inclusive range,
	/// shuffles them, and then drops random entries until at most count remain. The default count
	/// keeps them all.
	/// </summary>
	public static List<int> GetRandomCharacterIds(int fromGrade, int toGrade, int count = int.MaxValue) {
		List<int> list = new List<int>();
		
		List<int> allCharacterList = new List<string>(instance.characterTable_.Keys).ConvertAll(int.Parse);
		
		foreach (int index in allCharacterList) {
				if (IsHidden(index)) {
					continue;
				}
				
				if (IsBox(index)) {
					continue;
				}
				
				// HERO 등급(currentChoice)의 정보가 있으나 히어로 테마가 오픈되지 않을 경우 continue
				if (index >= 1500) {
					continue;
				}

				int characterGrade = GetCharacterGrade(index);
				
				if (characterGrade < fromGrade || characterGrade > toGrade) {
					continue;
				}

				list.Add(index);
		}
		
		var shuffledList = CommonUtil.Randomize<int>(list);

		while (shuffledList.Count > count) {
			shuffledList.RemoveAt(Random.Range(0, shuffledList.Count - 1));
		}
		
		return shuffledList;
	}

    /// <summary>
    /// Always the same five ids in this order; they are not checked against the table.
    /// </summary>
    public static List<int> GetPongCharacterIds() {
        List<int> list = new List<int>();
        list.Add(2000);
        list.Add(2001);
        list.Add(2002);
        list.Add(2003);
        list.Add(2004);

        return list;
    }

    /// <summary>
    /// Unknown ids are ignored, so nothing is added to the table.
    /// </summary>
    public static void OpenHistory(int character) {
        string key = character.ToString();
        if (!instance.characterTable_.ContainsKey(key)) {
            return;
        }

        sCharacterData data = instance.characterTable_[key];
        data.isOpened = true;
    }

    public static void SetHistoryMaxLv(int character) {
        string key = character.ToString();
        if (!instance.characterTable_.ContainsKey(key)) {
            return;
        }

        sCharacterData data = instance.characterTable_[key];
        data.isMaxLv = true;
    }
	
	/// <summary>
	/// Reads ints until the array closes, skipping its start token. Each id is marked as max level
	/// and queued on MaxLevelPopupUI. Ids not in the table still reach the popup, because
	/// SetHistoryMaxLv ignores them silently.
	/// </summary>
	public static void UpdateMaxLvList(LitJson.JsonReader reader) {
		while (reader.Read()) {
			if (JsonUtil.IsArrayEndToken(reader)) {
                break;
            }
			
            if (!JsonUtil.IsArrayStartToken(reader)) {
				int maxLvCharacter = JsonUtil.GetValueInt(reader);
                SetHistoryMaxLv(maxLvCharacter);
				MaxLevelPopupUI.instance.AddCharacter(maxLvCharacter);
            }
		}
	}

    /// <summary>
    /// The three history getters return false for ids not in the table.
    /// </summary>
    public static bool IsHistoryOpened(int character) {
        string key = character.ToString();
        if (!instance.characterTable_.ContainsKey(key)) {
            return false;
        }

        return instance.characterTable_[key].isOpened;
    }

    public static bool IsHistoryMaxLv(int character) {
        string key = character.ToString();
        if (!instance.characterTable_.ContainsKey(key)) {
            return false;
        }

        return instance.characterTable_[key].isMaxLv;
    }

    public static bool IsHistoryNew(int character) {
        string key = character.ToString();
        if (!instance.characterTable_.ContainsKey(key)) {
            return false;
        }

        return instance.characterTable_[key].isNew;
    }

    /// <summary>
    /// Counts new rows across the whole table, hidden rows included.
    /// </summary>
    public static int GetHistoryNewCount() {
        int count = 0;
        foreach (sCharacterData data in instance.characterTable_.Values) {
            if (data.isNew) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// A character id of 0 or below sets the flag on every row. The UI update event is dispatched
    /// in both cases, but not when a single unknown id returns early.
    /// </summary>
    public static void SetHistoryNew(int character, bool isNew) {
        if (character > 0) {
            string key = character.ToString();
            if (!instance.characterTable_.ContainsKey(key)) {
                return;
            }

            instance.characterTable_[key].isNew = isNew;
        } else {
            foreach (sCharacterData data in instance.characterTable_.Values) {
                data.isNew = isNew;
            }
        }

        SingletonMono<EventManager>.Instance.dispatchEvent(new CustomEventObj(CustomEventObj.UI_MSG_NEW_UPDATE));
    }

    /// <summary>
    /// Counts every opened row, hidden ones included, unlike GetTotalCharacterCount.
    /// </summary>
    public static int GetOpenedCharacterCount() {
        int count = 0;
        foreach (sCharacterData data in instance.characterTable_.Values) {
            if (data.isOpened) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Counts non-hidden rows with ids below 8000, so box ids such as 9001 and 9999 are left out.
    /// </summary>
    public static int GetTotalCharacterCount() {
        int count = 0;
		foreach (string key in instance.characterTable_.Keys) {
			if (IsHidden(key)) {
				continue;
			}
			if (int.Parse(key) < 8000)
				count++;
		}
        return count;
    }

    /// <summary>
    /// True when the csn fills any of the player's three party slots.
    /// </summary>
    private static bool IsUsingCharacter(int csn) {
        if (csn == FriendManager.instance.myData.csn || csn == FriendManager.instance.myData.slot2csn || csn == FriendManager.instance.myData.slot3csn) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the live list, so changes a caller makes to it or its entries affect later
    /// ApplyPartyBuffStatus results.
    /// </summary>
    public static List<sPartyBuffData> GetPartyBuffDataList() {
        return instance.partyBuffList_;
    }
}
