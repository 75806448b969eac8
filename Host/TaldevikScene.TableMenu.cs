/*
 * Scene "Taldevik": the tablemenu part (its installers, objects and prefabs), as the scene file holds them.
 * The table menu (TableMenu, with TableMenuInstaller and TableMenuUIStateInstaller on its GameObject)
 * opens when the pointer enters it and closes when it leaves (its own IPointerEnter/ExitHandler, the
 * one control that dispatches SetIsTableActive, besides a POV pick on the angles tab). For the current
 * content it makes one tab button and one tab panel per tab that the content's game data names
 * (tableMenuParams.tabs): TabFactory loads each tab's prefab by that name through Resources. The tabs
 * whose classes are in the build have prefabs here: "AnglesTab" (the POV map) and "MomentsTab" (the
 * highlights); another name finds no prefab and gets no button.
 */
using System.Collections.Generic;
using TaldeVik.Core;
using TaldeVik.Moments;
using TaldeVik.Tabs.Angles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TaldeVik.Host
{
    public static partial class SceneTable
    {
        static void TableMenuObjects(List<MonoInstaller> installers)
        {
            RegisterTabs();

            var tableObject = new GameObject("TableMenu");
            tableObject.AddComponent<RectTransform>();
            installers.Add(tableObject.AddComponent<TableMenuUIStateInstaller>());
            var installer = tableObject.AddComponent<TableMenuInstaller>();
            Set(installer, "tabButtonPrefab", TabButtonPrefab());
            installers.Add(installer);

            var menu = tableObject.AddComponent<TableMenu>();
            var root = Child<Animator>(tableObject, "Root");
            Set(menu, "rootAnimator", root);
            Set(menu, "loadingRoot", Child<RectTransform>(root.gameObject, "Loading").gameObject);
            Set(menu, "tabsParent", Child<RectTransform>(root.gameObject, "Tabs").gameObject);
            var panels = Child<RectTransform>(root.gameObject, "Panels");
            var template = Child<Animator>(panels.gameObject, "TabPanelTemplate");
            Child<RectTransform>(template.gameObject, "Content");
            template.gameObject.SetActive(false);
            Set(menu, "tabPanelTemplate", template.gameObject);
        }

        /// <summary>The tab prefabs TabFactory loads by the names the game data gives.</summary>
        static void RegisterTabs()
        {
            EngineLoop.Assets["AnglesTab"] = AnglesTabPrefab();
            EngineLoop.Assets["MomentsTab"] = MomentsTabPrefab();
        }

        static TableMenuTabButton TabButtonPrefab()
        {
            var prefab = EngineLoop.NewAsset("TableMenuTabButton");
            prefab.AddComponent<RectTransform>();
            var button = prefab.AddComponent<TableMenuTabButton>();
            button.button = prefab.AddComponent<Toggle>();
            button.text = Child<Text>(prefab, "Label");
            button.image = Child<Image>(prefab, "Icon");
            return button;
        }

        static TabBase.TabButtonData TabLabel(string locId)
        {
            return new TabBase.TabButtonData { locText = new LorraRex.LocString { id = locId } };
        }

        static URLImage UrlImage(GameObject parent, string name)
        {
            var image = Child<URLImage>(parent, name);
            image.gameObject.AddComponent<RawImage>();
            return image;
        }

        static GameObject AnglesTabPrefab()
        {
            var prefab = EngineLoop.NewAsset("AnglesTab");
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<AnglesRepository>();
            var tab = prefab.AddComponent<AnglesTab>();
            tab.tabButtonData = TabLabel("TABLE_MENU_ANGLES");

            var view = Child<AnglesTabView>(prefab, "View");
            Set(tab, "tabView", view);
            Set(view, "povPinPrefab", AnglesPinPrefab("AnglePin"));
            Set(view, "autoModePinPrefab", AnglesPinPrefab("AnglePinAuto"));
            Set(view, "onlineModePinPrefab", AnglesPinPrefab("AnglePinOnline"));
            Set(view, "povHolder", Child<RectTransform>(view.gameObject, "Pins"));
            Set(view, "background", UrlImage(view.gameObject, "Background"));
            Set(view, "leftLogo", UrlImage(view.gameObject, "LeftLogo"));
            Set(view, "rightLogo", UrlImage(view.gameObject, "RightLogo"));
            Set(view, "leftSmallLogo", UrlImage(view.gameObject, "LeftSmallLogo"));
            Set(view, "rightSmallLogo", UrlImage(view.gameObject, "RightSmallLogo"));
            Set(view, "anglesTextsHolder", Child<RectTransform>(view.gameObject, "Texts"));

            var textPrefab = EngineLoop.NewAsset("AngleText");
            textPrefab.AddComponent<RectTransform>();
            var text = textPrefab.AddComponent<AnglesTabText>();
            text.text = textPrefab.AddComponent<TextMeshProUGUI>();
            Set(view, "anglesTabTextPrefab", text);

            var disabled = Child<RectTransform>(view.gameObject, "DisabledText").gameObject;
            disabled.SetActive(false);
            Set(view, "DisableText", disabled);
            var disabledField = Child<RectTransform>(disabled, "Text");
            disabledField.gameObject.AddComponent<TextMeshProUGUI>();
            Set(view, "disabledTextField", disabledField);
            return prefab;
        }

        static AnglesTabPOV AnglesPinPrefab(string name)
        {
            var prefab = EngineLoop.NewAsset(name);
            prefab.AddComponent<RectTransform>();
            var pin = prefab.AddComponent<AnglesTabPOV>();
            pin.button = prefab.AddComponent<Button>();
            Set(pin, "iconAlphaControl", prefab.AddComponent<CanvasGroup>());
            Set(pin, "iconUp", UrlImage(prefab, "IconUp"));
            Set(pin, "iconDown", UrlImage(prefab, "IconDown"));
            Set(pin, "iconActive", UrlImage(prefab, "IconActive"));
            Set(pin, "haloImage", UrlImage(prefab, "Halo"));
            var active = Child<RectTransform>(prefab, "Active").gameObject;
            active.SetActive(false);
            Set(pin, "activeEffect", active);
            var light = Child<RectTransform>(prefab, "DirectionLight");
            light.gameObject.AddComponent<CanvasGroup>();
            Set(pin, "directionLight", light);
            return pin;
        }

        static GameObject MomentsTabPrefab()
        {
            var prefab = EngineLoop.NewAsset("MomentsTab");
            prefab.AddComponent<RectTransform>();
            var tab = prefab.AddComponent<MomentsTab>();
            tab.tabButtonData = TabLabel("TABLE_MENU_HIGHLIGHTS");
            Set(tab, "_type", MomentsType.highlights);
            Set(tab, "_viewRoot", Child<RectTransform>(prefab, "View").gameObject);
            var disabled = Child<RectTransform>(prefab, "NoHighlights");
            disabled.gameObject.SetActive(false);
            Set(tab, "_disabledStateRoot", disabled.gameObject);
            Set(tab, "momentTabEmptyBackgroundImage", UrlImage(disabled.gameObject, "Background"));
            var autoPlay = Child<RectTransform>(prefab, "AutoPlay").gameObject;
            autoPlay.SetActive(false);
            Set(tab, "autoPlayRoot", autoPlay);
            Set(tab, "autoPlayButton", Child<Button>(autoPlay, "PlayAll"));
            return prefab;
        }
    }
}
