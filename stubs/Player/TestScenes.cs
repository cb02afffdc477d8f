// Part of the Player (stand-in for the Unity player): the test scenes, one per test script, each
// holding only what its script looks up or dereferences; art is blank.
//   TestCounter     a Counter that TestCounter counts from 0 to 2,000,000 over 2 s (`show` prints it)
//   TestItemEffect  TestItemEffect's OnGUI: the "fire" button (`tap fire`) plays a pooled effect, keys
//                   (`key A`, S Z X C V B H: an item effect; E R: a pop; Keypad1/2: glow on/off;
//                   LeftArrow/RightArrow: the column; UpArrow/DownArrow: the glow colour) play
//                   ItemAnimator's effects
using UnityEngine;

namespace Host
{
    public class TestCounterScene : SceneBuilder
    {
        public override void Build(Player player)
        {
            LevelScene.Framework();
            Obj("Scoreboard").AddComponent<Scoreboard>();   // Counter runs its count on Scoreboard.instance
            var g = Obj("TestCounter");
            g.AddComponent<Counter>();
            g.AddComponent<TestCounter>();
        }
    }

    public class TestItemEffectScene : SceneBuilder
    {
        public override void Build(Player player)
        {
            // The root "ItemAnimator" with one child per Cpp.Effect slot, in that order and named so
            // (Play checks the names): a sprite with a renderer (Awake sets their materials) and a 1 s
            // clip. Pop plays "pop", GlowBorder "blue" or "purple".
            var holder = Obj("ItemAnimator");
            holder.active = false;
            var animator = holder.AddComponent<ItemAnimator>();
            animator._effects = new GameObject[10];
            for (int i = 0; i < animator._effects.Length; i++)
            {
                var e = (Cpp.Effect)i;
                var anims = e == Cpp.Effect.Pop ? new[] { Anim("pop", 6, 20) }
                    : e == Cpp.Effect.GlowBorder ? new[] { Anim("blue", 4, 10, -1), Anim("purple", 4, 10, -1) }
                    : new[] { Anim(e.ToString()) };
                var g = Sprite(e.ToString(), holder, anims).gameObject;
                g.AddComponent<Renderer>();
                Clip(g, 1);
                animator._effects[i] = g;
            }
            holder.active = true;

            // The pool whose sort 0 "fire" acquires: an effect whose children are sprites.
            var effect = Prefab("Player/Effect", "Effect");
            Sprite("Burst", effect, Anim("Burst", 6, 20));
            Sprite("Ring", effect, Anim("Ring", 6, 20));
            var test = Add<TestItemEffect>("TestItemEffect", null);
            test._effects = Add<Flyweights>("Effects", null);
            test._effects._templates = new[] { effect };
        }
    }
}
