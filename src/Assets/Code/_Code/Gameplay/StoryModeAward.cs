/*
 * A panel that slides between offscreen and onscreen positions. After a story level, it shows that
 * level's award if MapScreen reports one was earned: a pet, a granted item count or an unlocked
 * item. Text and sprite come from the level's requirements, and the store background is then
 * dimmed.
 */
using UnityEngine;

public class StoryModeAward : MonoBehaviour
{
	public float duration = 1f;
	public UISprite targetSprite;
	public UILabel description;
	public UILabel title;
	public UILabel header;
	
	public Vector3 posOffscreen;
	public Vector3 posOnscreen;
	
	public StoreManager store; // this guy sets the texts based on the level you've played

	private TweenPosition tween;

	public void SetVisible(bool bShow)
	{
		// The tween is created on first use; later calls Reset it so it replays from the start.
		// Play(true) moves toward posOnscreen and Play(false) plays in reverse.
		if(tween == null)
		{
			tween = gameObject.AddComponent<TweenPosition>();
			tween.from = posOffscreen;
			tween.to = posOnscreen;
			tween.duration = duration;
			tween.method = UITweener.Method.EaseInOut;
		}
		else
		{
			tween.Reset();
		}
		tween.enabled = true;

		tween.Play(bShow);
	}

	public void CheckVisibleOnLevelCompleted()
	{		
		MapScreen.LevelRequirements requirements = MapScreen.GetLevelRequirements(MapScreen.lastLevelIndex);
 		// With no requirements or no earned award, the whole panel is deactivated instead of
 		// shown.
 		if((requirements == null) || (MapScreen.EarnedAwardOnLastLevel() == false))
		{
			gameObject.SetActiveRecursively(false);
			return;
		}
		string displayName = "";
		// A pet takes priority over a count. Only the count branch goes through
		// GrantItemAwardToPlayer; the other two branches only look up a name.
		if(requirements.award.pet > 0)
		{
			description.text = Language.Get("STORYMODE_PET");
			title.text = Language.Get("AWARD_UNLOCKED");
 			displayName = store.GetPetName(requirements.award.pet);
		}
		else if(requirements.award.count > 0)
		{
			title.text = Language.Get("AWARD_EARNED");
			description.text = Language.Get("STORYMODE_AWARDEDITEM");
			displayName = store.GrantItemAwardToPlayer(requirements.award.tile, requirements.award.count);
		}
		else
		{
			title.text = Language.Get("AWARD_UNLOCKED");
			description.text = Language.Get("STORYMODE_GIFTITEM");
			displayName = store.GetItemName(requirements.award.tile);
		}

		header.text = displayName;
		targetSprite.atlas = requirements.award.sprite.atlas;
		targetSprite.spriteName = requirements.award.sprite.spriteName;
		targetSprite.MakePixelPerfect();
		
		SetVisible(true);
		
		MapScreen.Get().SetStoreBackgroundAlpha(0.35f);
 	}
}
