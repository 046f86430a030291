/*
 * Runs an exit confirmation form: while it exists it sets the DummyView flag in the shared app
 * view mode, turns gesture recognizers off and logs an open event. SelectAnswer takes one answer
 * only. ExitGame quits the application, and any other answer destroys the form, whose OnDestroy
 * clears the flag and turns gestures back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExitFormControllerUni : BaseParentalGateController {

    bool _answerDone;

    public void SelectAnswer(ExitFormSelectAnswer.ExitFormAnswerType answer) {

        // Once an answer is taken, later answers return here, so a double tap cannot log twice or
        // quit after a close.
        if (_answerDone || _isDestroying) {
            return;
        }

        MgAudioHelper.Click();
        _answerDone = true;

        if (answer == ExitFormSelectAnswer.ExitFormAnswerType.ExitGame) {
            // Open, exit and close share one analytics key, so only the action value tells them
            // apart.
            string analyticsKey = AnalyticsKey.Create(new RennoviaAnalyticsKey("as", "butExit").SetStore());
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(analyticsKey, new Dictionary<string, object>()
                                                                         {{"action", "exit"}});


            Application.Quit();
        }
        else
        {
            string analyticsKey = AnalyticsKey.Create(new RennoviaAnalyticsKey("as", "butExit").SetStore());
            GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(analyticsKey, new Dictionary<string, object>()
                                                                         {{"action", "close"}});
            
            GameObject.Destroy(gameObject);
        }
    }

    void Awake() {
        // OR-ing keeps any other view-mode flags, and OnDestroy clears only this bit.
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode |= CyreDorUIViewMode.DummyView;
        TouchKit.enabledGestureRecognizers(false);
        string analyticsKey = AnalyticsKey.Create(new RennoviaAnalyticsKey("as", "butExit").SetStore());
        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(analyticsKey, new Dictionary<string, object>()
                                                                     {{"action", "open"}});
    }

    void OnDestroy() {
        GlobalSingletonBehaviour<AppState>.instance.uiViewMode &= ~CyreDorUIViewMode.DummyView;
        TouchKit.enabledGestureRecognizers(true);
    }
}
