// The player's AUX buttons: the panel switches of the auxiliary panel, each handing its own image to its handler.
using UnityEngine.UI;

namespace ScenePlayer
{
    public static partial class Scene
    {
        // The aux panel's own switch stays outside it (a leaf of the canvas), or it could not bring
        // the panel back.
        static void BuildAuxButtons(UIController ui)
        {
            var aux = ui.auxilaryPanel.transform;
            ui.searchPanelButtonImage = AuxButton("UIController.searchPanelButtonImage", aux, ui.AUXShowSearchPanelSwitch);
            ui.mapOptionsAuxButtonImage = AuxButton("UIController.mapOptionsAuxButtonImage", aux, ui.AUXShowMapOptionPanel);
            AuxButton("AUXExperimentalButton", aux, ui.AUXShowExperimentalPanelSwitch);
            ui.uiSliderPanelButtonImage = AuxButton("UIController.uiSliderPanelButtonImage", aux, ui.AXUShowUiSlidersPanelSwitch);
            ui.locationChangeAuxPanelButtonImage = AuxButton("UIController.locationChangeAuxPanelButtonImage", aux, ui.ShowLocationChangeButtonPressed);
            ui.showLabelnDeclutterImage = AuxButton("UIController.showLabelnDeclutterImage", aux, ui.AUXShowDeclutterPanelSwitch);
            ui.showJumpterAudButtonImage = AuxButton("UIController.showJumpterAudButtonImage", aux, ui.AUXJumpToAirCraftToggleChange);
            ui.popupHelpButtonImage = AuxButton("UIController.popupHelpButtonImage", aux, ui.HelpButtonPressed);
        }

        static Image AuxButton(string name, UnityEngine.Transform parent, System.Action<Image> handler)
        {
            var image = Btn(name, parent).GetComponent<Image>();
            image.GetComponent<Button>().onClick.AddPersistentListener(() => handler(image));
            return image;
        }
    }
}
