// Part of the Player (stand-in for the Unity player): the prefabs the game loads from Resources,
// built in code with blank art. Shared by the scenes that load them.
using UnityEngine;

namespace Host
{
    public static class Prefabs
    {
        /// <summary>
        /// "Prefabs/HelpTip": the paged help (Prev, Next, the page number, Close) and the tutorial
        /// (one page and OK). Seven pages: the tutorial shows pages 0-4 and 6, page 3 holds a
        /// "Jewel" sprite with a "Hyper3" animation.
        /// </summary>
        public static GameObject HelpTip()
        {
            var root = SceneBuilder.Prefab("Prefabs/HelpTip", "HelpTip");
            var tip = root.AddComponent<HelpTip>();
            tip._tipPage = new GameObject[7];
            for (int i = 0; i < tip._tipPage.Length; i++) tip._tipPage[i] = SceneBuilder.Obj("Page" + i, root);
            SceneBuilder.Sprite("Jewel", tip._tipPage[3], SceneBuilder.Anim("Hyper3", 7, 7, -1));
            tip._pageBtn = new[] {
                SceneBuilder.Ctl<UIButton>("Prev", root, tip, "OnPrevButtonClicked").gameObject,
                SceneBuilder.Ctl<UIButton>("Next", root, tip, "OnNextButtonClicked").gameObject,
            };
            tip._page = SceneBuilder.Text("Number", root);
            tip._closeBtn = SceneBuilder.Ctl<UIButton>("Close", root, tip, "OnCloseButtonClicked").gameObject;
            tip._tutorialOkBtn = SceneBuilder.Ctl<UIButton>("OK", root, tip, "OnTutorialOKButtonClicked").gameObject;
            return root;
        }
    }
}
