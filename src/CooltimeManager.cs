/*
 * Keeps one list of active and one of passive skill cooldown entries per int key (csn), and counts
 * every entry's remainTime down by the frame time in each Update. Set replaces or creates a key's
 * list, Get creates an empty list on first access, and Add appends only when the key already has a
 * list, so an Add before any Set or Get for that key is dropped. Get returns the stored list
 * itself, so callers see the values Update keeps changing. The static instance is assigned in
 * Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class CooltimeManager : MonoBehaviour {
    public static CooltimeManager instance;


    private Dictionary<int, List<SkillTimeData>> cooltimeList;
    private Dictionary<int, List<SkillTimeData>> passiveCooltimeList;
	// Use this for initialization
	void Awake () {
        instance = this;
        cooltimeList = new Dictionary<int, List<SkillTimeData>>();
        passiveCooltimeList = new Dictionary<int, List<SkillTimeData>>();
	}

    void OnDestroy() {
        instance = null;
    }
	
	// Update is called once per frame
	void Update () {
        foreach (KeyValuePair<int, List<SkillTimeData>> pair in cooltimeList) {
            for (int i = 0; i < pair.Value.Count; i++) {
                // Each element is copied out, decremented and written back, which is what keeps
                // the change when SkillTimeData is a value type. remainTime is not clamped and
                // keeps falling below zero, since nothing here removes entries.
                SkillTimeData data = cooltimeList[pair.Key][i];
                data.remainTime -= Time.deltaTime;
                cooltimeList[pair.Key][i] = data;
            }
        }

        foreach (KeyValuePair<int, List<SkillTimeData>> pair in passiveCooltimeList) {
            for (int i = 0; i < pair.Value.Count; i++) {
                SkillTimeData data = passiveCooltimeList[pair.Key][i];
                data.remainTime -= Time.deltaTime;
                passiveCooltimeList[pair.Key][i] = data;
            }
        }
	}

    public void AddMySkillCooltime(int csn, SkillTimeData _data) {
        if (cooltimeList.ContainsKey(csn)) {
            cooltimeList[csn].Add(_data);
        }
    }

    public void SetMySkillCooltime(int csn, List<SkillTimeData> _timetable) {
        if (cooltimeList.ContainsKey(csn)) {
            cooltimeList[csn] = _timetable;
        }
        else {
            cooltimeList.Add(csn, _timetable);
        }
    }

    public List<SkillTimeData> GetMySkillCooltime(int csn) {
        if (!cooltimeList.ContainsKey(csn)) {
            cooltimeList.Add(csn, new List<SkillTimeData>());
        }

        return cooltimeList[csn];
    }

    public void AddMyPassiveSkillCooltime(int csn, SkillTimeData _data) {
        if (passiveCooltimeList.ContainsKey(csn)) {
            passiveCooltimeList[csn].Add(_data);
        }
    }

    public void SetMyPassiveSkillCooltime(int csn, List<SkillTimeData> _timetable) {
        if (passiveCooltimeList.ContainsKey(csn)) {
            passiveCooltimeList[csn] = _timetable;
        }
        else {
            passiveCooltimeList.Add(csn, _timetable);
        }
    }

    public List<SkillTimeData> GetMyPassiveSkillCooltime(int csn) {
        if (!passiveCooltimeList.ContainsKey(csn)) {
            passiveCooltimeList.Add(csn, new List<SkillTimeData>());
        }

        return passiveCooltimeList[csn];
    }
}
