/*
 * Reward popup with three variants. Setting category reactivates the whole hierarchy, disables the
 * sprites of the other two variants, picks the brown animation, stores the value and repositions
 * the popup. Both buttons only deactivate it.
 */
using UnityEngine;

// 보상 인포는 씬 캐쉬로만 사용을 권장함
public class RewardPopup : CaramelBehaviour
{
    public enum Category 
    {
        Achievement = 0,
        WelcomeHeart,
        WelcomeRuby
    }

    public GlobalSprite _achievement;
    public GlobalSprite _welcomeHeart;
    public GlobalSprite _welcomeRuby;
    public PackedSprite _brown;

    /// <summary>
    /// Stays Achievement until the setter runs.
    /// </summary>
    Category _category = Category.Achievement;

    // Use this for initialization
    void Start()
    {
    }

    public Category category
    {
        get { return _category; }
        set
        {
            // Reactivating everything first undoes sprites disabled by an earlier category, so
            // only the new value decides what stays hidden.
            gameObject.SetActiveRecursively(true);
            switch(value)
            {
                case Category.Achievement:
                _brown.PlayAnim(1); // 좌측으로 앙증맞게 포커싱
                _welcomeHeart.gameObject.active = false;
                _welcomeRuby.gameObject.active = false;
                break;

                case Category.WelcomeHeart:
                _brown.PlayAnim(1); // 좌측으로 앙증맞게 포커싱
                _achievement.gameObject.active = false;
                _welcomeRuby.gameObject.active = false;
                break;

                case Category.WelcomeRuby:
                // The ruby variant uses animation 0, while the other two use 1.
                _brown.PlayAnim(0);
                _achievement.gameObject.active = false;
                _welcomeHeart.gameObject.active = false;
                break;
            }
            _category = value;
            AdjustPosition(transform, 50);
        }
    }

    void OnCloseButtnClicked()
    {
        Speaker.instance.Play(SoundTags.Close);
        gameObject.SetActiveRecursively(false);
    }

    void OnConfirmButtonClicked()
    {
        Speaker.instance.Play(SoundTags.Button);
        gameObject.SetActiveRecursively(false);
    }
}
