using System.Reflection;
using ConcreteSharedLogic.src;
using SimpleUI.Inventory;
using SimpleUI.Money;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The game scene as the editor would lay it out: the shared logic's object, the UI root with
    /// the HUD, and the pop-up with the buttons wired to it.
    /// </summary>
    public static class Scene
    {
        public static void Build()
        {
            if (Object.FindObjectOfType<UnitySharedLogic>() == null)
            {
                new GameObject("SharedLogic").AddComponent<UnitySharedLogic>();
            }

            var ui = new GameObject("UI", typeof(RectTransform));
            ui.AddComponent<Canvas>();
            var simpleUI = ui.AddComponent<SimpleUI.SimpleUI>();
            var hud = simpleUI.Show<HUDView>().transform;
            Add<BlackMarksShower>(hud, "BlackMarks");
            Add<LevelAndNameView>(hud, "LevelAndName");
            Add<SimpleUI.MainWeaponView>(hud, "MainWeapon");
            Add<ThirstAndHungerView>(hud, "ThirstAndHunger");
            Add<EquipStatsView>(hud, "EquipStats");

            var popUp = Add<PopUp>(ui.transform, "PopUp");
            var popUpSettings = Field(popUp, "_popUpSettings");
            Field(popUpSettings, "HidePos", new Vector2(0, -1000));
            Field(popUpSettings, "BetweenPos", new Vector2(0, -200));
            Field(popUpSettings, "ShowPos", Vector2.zero);
            Field(popUpSettings, "DisableAtEnd", true);
            popUp.gameObject.SetActive(false);
            Add<Button>(hud, "OpenPopUp").onClick.AddListener(popUp.ShowWindow);
            Add<Button>(popUp.transform, "ClosePopUp").onClick.AddListener(popUp.DisableWindow);
            var restarter = Add<Restarter>(ui.transform, "Restarter");
            Add<Button>(popUp.transform, "Restart").onClick.AddListener(restarter.RestartScene);
        }

        public static void RebuildOnSceneLoad()
        {
            SceneManager.sceneLoaded += (scene, mode) => Build();
        }

        /// <summary>
        /// Reads, or with a value sets, a serialised field as the scene file would.
        /// </summary>
        private static object Field(object target, string name, object value = null)
        {
            var field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (value != null)
            {
                field.SetValue(target, value);
            }
            return field.GetValue(target);
        }

        private static T Add<T>(Transform parent, string name) where T : Component
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child.AddComponent<T>();
        }
    }
}
