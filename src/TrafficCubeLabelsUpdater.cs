/*
 * Decides which label parts and icon of one traffic cube are visible, from the global player label
 * settings and the controller's isolate and type-select modes. Awake subscribes to two controller
 * events. A label-setting change goes through CheckforLabelsChanges, which compares the settings
 * with cached copies and reapplies visibility only if something differs or the cube is otherwise
 * marked. A mode change goes through ModeChangeEventCheck, which clears or honours marks, toggles
 * the graphics container and then reapplies. ForceLabelUpdate shows every part while the cube is
 * hovered and reverts to the global settings otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using GameController;
using DataController;

public class TrafficCubeLabelsUpdater : MonoBehaviour
{

    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public TrafficCubeColorizer trafficCubeColorizer;
    public TrafficCubeKillMonitor trafficCubeKillMonitor;
    
    public TrafficCube trafficCube;

    /// <summary>
    /// These hold the player settings as of the last comparison. They start false, so the first
    /// label event with any setting true triggers a reapply.
    /// </summary>
    public bool currentLabelsState;
    public bool currentLablesCallsState;
    public bool currentLabelsTypeState;
    public bool currentLabelsStatsState;
    public bool currentLabelsIconState;
    public bool currentDbFlagNormiesState;
    public bool currentDbFlagMilOpsState;
    public bool currentDbFlagMaskedState;
    public bool currentEmergencyState;

    void Awake()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        gameController.trafficLabelsChangeEvent.AddListener(DidMyLabelsChange);
        gameController.typeListModeChangeEvent.AddListener(ModeChangeEventCheck);
        // Turns on the details panel up front, before any event has run.
        trafficCube.GetComponent<TrafficCube>().acDeetsPanel.SetActive(true);
    }

    private void ModeChangeEventCheck()
    {
        // When neither mode is active, both marks are cleared so the cube falls back to the global
        // rules below.
        if (!gameController.isolateMode && gameController.typeSelectMode == false)
        {
            trafficCube.GetComponent<TrafficCube>().isOtherwiseMarked = false;
            trafficCube.GetComponent<TrafficCube>().isTypeMarked = false;
        }
        
        // An emergency code other than "None", with emergency labels enabled, overrides mode
        // filtering: the cube is marked and its graphics, icon and panel are shown.
        if (trafficCube.emergency != "None" && dataController.playerSettings.acLabelsEmergnecy)
        {
            trafficCube.GetComponent<TrafficCube>().isOtherwiseMarked = true;
            trafficCube.acGfxContainer.SetActive(true); 
            trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(true);
            trafficCube.GetComponent<TrafficCube>().acDeetsPanel.SetActive(true);
        }
        else if (((gameController.typeSelectMode || gameController.isolateMode) && trafficCube.isTypeMarked) || (!gameController.isolateMode && !gameController.typeSelectMode))
        {
            trafficCube.acGfxContainer.SetActive(true);    
        }
        else if (((gameController.isolateMode && trafficCube.isTypeMarked == false && trafficCube.isOtherwiseMarked == false) || 
            (gameController.typeSelectMode && trafficCube.isTypeMarked == false && trafficCube.isOtherwiseMarked == false)))
        {
            trafficCube.acGfxContainer.SetActive(false);
        }

        // Unity cannot start coroutines on an inactive object, hence the guard. Because both
        // coroutines finish before yielding, SetAcLabelGlobalGroups runs second here and its icon
        // decision is the one that stands.
        if (isActiveAndEnabled)
        {
            StartCoroutine(DeclutterIcons());
            StartCoroutine(SetAcLabelGlobalGroups());
        }

    }

    private void DidMyLabelsChange()
    {
        // The guard checks the cube's state, not this component's, before starting the coroutine.
        if (trafficCube.isActiveAndEnabled)
        {
            StartCoroutine(CheckforLabelsChanges());
        }
    }

    public IEnumerator CheckforLabelsChanges()
    {

        // do we bother?
        bool weDoCheckStuffRunBool = false;

        // The four category flags are compared together. If any one differs, all four cached
        // copies are refreshed.
        if (dataController.playerSettings.acLabelsNormies != currentDbFlagNormiesState || dataController.playerSettings.acLabelsMilOps != currentDbFlagMilOpsState
            || dataController.playerSettings.acLabelsMasked != currentDbFlagMaskedState || dataController.playerSettings.acLabelsEmergnecy != currentEmergencyState)
        {
            weDoCheckStuffRunBool = true;
            currentDbFlagMaskedState = dataController.playerSettings.acLabelsMasked;
            currentDbFlagMilOpsState = dataController.playerSettings.acLabelsMilOps;
            currentDbFlagNormiesState = dataController.playerSettings.acLabelsNormies;
            currentEmergencyState = dataController.playerSettings.acLabelsEmergnecy;
        }

        if (dataController.playerSettings.acLabelsGlobalState != currentLabelsState)
        {
            weDoCheckStuffRunBool = true;
            currentLabelsState = dataController.playerSettings.acLabelsGlobalState;
        }

        if (dataController.playerSettings.acLabelIconGlobalState != currentLabelsIconState)
        {
            weDoCheckStuffRunBool = true;
            currentLabelsIconState = dataController.playerSettings.acLabelIconGlobalState;
        }

        if (dataController.playerSettings.acLabelCallGlobalState != currentLablesCallsState)
        {
            weDoCheckStuffRunBool = true;
            currentLablesCallsState = dataController.playerSettings.acLabelCallGlobalState;
        }

        if (dataController.playerSettings.acLabelTypeGlobalState != currentLabelsTypeState)
        {
            weDoCheckStuffRunBool = true;
            currentLabelsTypeState = dataController.playerSettings.acLabelTypeGlobalState;
        }

        if (dataController.playerSettings.acLabelStatsGlobalState != currentLabelsStatsState)
        {
            weDoCheckStuffRunBool = true;
            currentLabelsStatsState = dataController.playerSettings.acLabelStatsGlobalState;
        }

        // avoid those local changes!
        if (trafficCube.isOtherwiseMarked == true)
        {
            // An otherwise-marked cube is reapplied even when no setting changed.
            weDoCheckStuffRunBool = true;
        }
         
        if (weDoCheckStuffRunBool == true)
        {
            // Do the things
            StartCoroutine(SetAcLabelGlobalGroups());
            // Here DeclutterIcons runs second, so its icon decision overrides the one made by
            // SetAcLabelGlobalGroups. This is the reverse of the order in ModeChangeEventCheck.
            StartCoroutine(DeclutterIcons());
        }

        yield return true;
    }

    public IEnumerator DeclutterIcons()
    {
        int dbFlags;
        // TryParse leaves 0 on failure, so empty or unparsable db_flags are handled like flag 0.
        int.TryParse(trafficCube.db_flags, out dbFlags);

        // if user has icon setting switched on 
        if (dataController.playerSettings.acLabelIconGlobalState == true)
        {
            // Only exact values match. Values 2 and 3, and any other value such as 5, leave the
            // icon as it is. Value 8 follows the masked setting, the same as 4.
            switch (dbFlags)
            {
                // Non filter icon populations 
                case 2:
                    break;
                case 3:
                    break;
                //NORMIES
                case 0:
                    trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(dataController.playerSettings.acLabelsNormies);

                    break;
                //MILOPS
                case 1:
                    trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(dataController.playerSettings.acLabelsMilOps);

                    break;
                //MASKED
                case 4:
                    trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(dataController.playerSettings.acLabelsMasked);

                    break;
                //PIA
                case 8:
                    trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(dataController.playerSettings.acLabelsMasked);

                    break;
                default:
                    break;
            }
        }
        else
            {
            // With the global icon setting off, the icon is hidden whatever the flags are; the
            // emergency check below may still re-show it.
            trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(dataController.playerSettings.acLabelIconGlobalState);
            }

        //EMERGNECY
        if (trafficCube.emergency != "None" && dataController.playerSettings.acLabelsEmergnecy)
        {
            // The emergency check comes last, so it overrides both branches above.
            trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(true);
        }

        yield return true;

    }

    public IEnumerator SetAcLabelGlobalGroups()
    {
        // ordinary occasions.
        if (trafficCube.isTypeMarked == false && trafficCube.isOtherwiseMarked == false)
        {
            // Unmarked cubes follow the three global label settings. Their icon shows only when
            // the icon setting is on and isolate mode is off.
            trafficCube.GetComponent<TrafficCube>().acDeetsTopRight.SetActive(dataController.playerSettings.acLabelCallGlobalState);
            trafficCube.GetComponent<TrafficCube>().acDeetsTopLeft.SetActive(dataController.playerSettings.acLabelTypeGlobalState);
            trafficCube.GetComponent<TrafficCube>().acDeetsBottom.SetActive(dataController.playerSettings.acLabelStatsGlobalState);

            // these settings do not apply in ISOLATE mode.
            if (dataController.playerSettings.acLabelIconGlobalState == true && gameController.isolateMode == false)
            {
                trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(true);
            }
            else
            {
                trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(false);
            }
        }
        // p7 or p5 acs have local rules
        else if (trafficCube.isTypeMarked == true || trafficCube.isOtherwiseMarked == true)
        {
            // The condition is the complement of the first, so one branch runs on every call.
            // Marked cubes use the same label settings but always show the icon, even in isolate
            // mode.
            trafficCube.GetComponent<TrafficCube>().acDeetsTopRight.SetActive(dataController.playerSettings.acLabelCallGlobalState);
            trafficCube.GetComponent<TrafficCube>().acDeetsTopLeft.SetActive(dataController.playerSettings.acLabelTypeGlobalState);
            trafficCube.GetComponent<TrafficCube>().acDeetsBottom.SetActive(dataController.playerSettings.acLabelStatsGlobalState);
            trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(true);
        }

        yield return true;

    }

    public IEnumerator ForceLabelUpdate()
    {

        // if highlighted set all to true 
        if (trafficCube.isMouseOver == true)
        {
            // A hovered cube shows all four parts regardless of settings and marks.
            trafficCube.GetComponent<TrafficCube>().acDeetsTopRight.SetActive(true);
            trafficCube.GetComponent<TrafficCube>().acDeetsTopLeft.SetActive(true);
            trafficCube.GetComponent<TrafficCube>().acDeetsBottom.SetActive(true);
            trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(true);
            yield return true;
        }
        else
        {
            // reverts to former if not
            trafficCube.GetComponent<TrafficCube>().acDeetsTopRight.SetActive(dataController.playerSettings.acLabelCallGlobalState);
            // When the cube is not hovered, the unmarked-cube rule is restored even if the cube is
            // type-marked or otherwise marked.
            trafficCube.GetComponent<TrafficCube>().acDeetsTopLeft.SetActive(dataController.playerSettings.acLabelTypeGlobalState);
            trafficCube.GetComponent<TrafficCube>().acDeetsBottom.SetActive(dataController.playerSettings.acLabelStatsGlobalState);

            // these settings do not apply in ISOLATE mode.
            if (dataController.playerSettings.acLabelIconGlobalState == true && gameController.isolateMode == false)
            {
                trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(true);
            }
            else
            {
                trafficCube.GetComponent<TrafficCube>().acDeetsIcon.SetActive(false);
            }
        }

        yield return true;
    }
}
