/*
 * Keeps a per-platform review-prompt counter in PlayerPrefs. A value of 1 means the prompt is due
 * and 0 means never ask. Larger values count down by one on each check until they reach 1. The
 * player's choice handlers overwrite the counter, and a missing key reads as 1, so the first check
 * asks at once.
 */
using UnityEngine;

// Use counter below minus 1 so that first time always ask for review 
public class AskForReview: MonoBehaviour
{
public AskForReview ()
{
}

private static string GetPlayerPrefsVarName () {
    return "afr_"+g_Globals.m_gamePlatform;
}

public static void ForceAskForReview () {
    PlayerPrefs.SetInt(GetPlayerPrefsVarName(),1);
}

public static bool TestIfMustShowDialogNow () {
    // After "remind me later" stores 10, nine calls return false while counting down from 10 to 1,
    // and the tenth returns true. At 1 it keeps returning true until a choice is stored, and 0
    // matches neither branch.
    int cntReview = PlayerPrefs.GetInt(GetPlayerPrefsVarName(),1);
    if(cntReview == 1) {
        return true;
    } 
    else if (cntReview > 1) {
        PlayerPrefs.SetInt(GetPlayerPrefsVarName(),cntReview-1);
    }
    return false;
}

public static void UserSelected_DontAskAgain () {
    PlayerPrefs.SetInt(GetPlayerPrefsVarName(),0);
}

public static void UserSelected_RemindMeLaterEvent () {
    PlayerPrefs.SetInt(GetPlayerPrefsVarName(), 10);
}

public static void UserSelected_Yes () {
    PlayerPrefs.SetInt(GetPlayerPrefsVarName(),0);
}

public static void ShowReviewPage () {
}

public static void ShowStandardDialog () {
    int cntReview = PlayerPrefs.GetInt(GetPlayerPrefsVarName(),1);
    if(cntReview == 1) {
    } 
    else if (cntReview > 1) {
        PlayerPrefs.SetInt(GetPlayerPrefsVarName(),cntReview-1);
    }
}

void OnEnable () {
}


void OnDisable () {
}


void askForReviewDontAskAgainEvent () {
    UserSelected_DontAskAgain();
}


void askForReviewRemindMeLaterEvent () {
    UserSelected_RemindMeLaterEvent();
}


void askForReviewWillOpenMarketEvent () {
    UserSelected_Yes();
}
}
