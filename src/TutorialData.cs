/*
 * Holds one tutorial step as TutorialUI parses it: the content to show, where to point, the step
 * that follows, an optional auto-advance delay and a reward.
 */
using UnityEngine;

public class TutorialData
{
    public int step;
    public string text;
    public Vector3 target;
    public Vector3 scale;
    public int next;
    public float delay;
    public string image;
    public string desc;
    public string bubble;
    public int dir;
    public bool is2DCoord;
    public bool showArrow;
    public bool showCercle;

    public int reward;


    // ver11 - createcharacter
    public TUTORIAL_TYPE action;
    
    public TutorialData()
    {

    }
}
