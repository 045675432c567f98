/*
 * A loading screen form that builds full-screen art, captions, a spinning animation and, in team
 * multiplayer, a list of teammates. The constructor loads either a level-specific toolkit or the
 * tutorial toolkit and records which one, createLayout builds every widget from that toolkit, and
 * refreshLayout fills the teammate slots. The alpha methods fade all widgets together, and destroy
 * unloads the toolkit the constructor chose and releases every widget. createLayout must run
 * before refreshLayout, the alpha methods or destroy, since those use the widgets it creates.
 */
using UnityEngine;

public class MyUILoadingForm : MyUIForm
{
    private const int MAIN_Z = 5;
    private const float LEFT_POSITION = 0.05f;
    private const float SIZE_FACTOR = 0.15f;

    /// <summary>
    /// Scaled once when the form is built, so a UIScaleFactor of 2 gives a 60-pixel left column and
    /// 24-pixel row spacing.
    /// </summary>
    private int FIRST_COLUMN_LEFT = (int)(30 * UI.UIScaleFactor);
    private int ROW_SPACING = (int)(12 * UI.UIScaleFactor);
    private UIButton mLoadingButton;
	private UIButton mRadarButton;
	private UIButton mArrowButton;

    private UITextInstance mLoadingCaption;
    private UITextInstance mTitleCaption;
	private UITextInstance mTeamCaption;
	private UITextInstance mTeamColor;
   
    private UITextInstance mGameModeCaption;
    private UITextInstance mGameModeCaption1;
	private UITextInstance mDurationLabel;
	private UITextInstance mLevelLabel;
    private UITextInstance mHintLabel;

    private UIToolkit mTutorialUiToolkit;

    private MyUIPlayerItem[] mPlayersItem;
    private UISprite mLoadingAnim;

    private UIToolkit mLevelUiToolkit;
    private string mLevelUiToolkitName;
    private string mLevelNameImage;

	/// <summary>
	/// Chooses the artwork source before any layout runs: the level toolkit when a multiplayer
	/// match is starting, otherwise the tutorial toolkit.
	/// </summary>
	public MyUILoadingForm( short aScreenId, MyUIContext aContext) : base( aScreenId, aContext)
	{
        // Only the multiplayer path sets mLevelUiToolkitName, and destroy uses that name to decide
        // which toolkit to unload.
        if (isMultiplayerStarting())
        {
            //set the values of the level picture.
            for (int i = 0; i < MyConfig.GameLevels.Length; i++)
            {
                string level = MyConfig.GameLevels[i];
                // The level name from the game info is compared with each configured level, and
                // the loop stops at the first match.
                if (GameManager.Manager.gameInfo.levelName.Equals(level))
                {
                    mLevelUiToolkitName = "UIToolkit_" + level;
                    mLevelNameImage = level + ".png";
                    // The level toolkit object is found by name once it is loaded. If no
                    // configured level matches the current level name, the toolkit and image name
                    // stay unset.
                    //enable the game object that we're using
                    UI.loadUIToolkit(mLevelUiToolkitName );
                    mLevelUiToolkit = GameObject.Find(mLevelUiToolkitName).GetComponent<UIToolkit>();

                    break;
                }
            }
        }
        else
        {
            UI.loadUIToolkit("UIToolkit_tutorial" );
            mTutorialUiToolkit = GameObject.Find("UIToolkit_tutorial").GetComponent<UIToolkit>();
        }

        // The in-game toolkit is unloaded while loading whichever toolkit this screen draws from.
        UI.unloadUIToolkit("UIToolkit_game" );


        // Four slots are allocated here but filled only by createLayout in team multiplayer, so
        // the other methods skip null slots.
        mPlayersItem = new MyUIPlayerItem[4];
	}
	
    /// <summary>
    /// Fills the teammate rows with members of the local player's team, leaving out spectators and
    /// the local player. Each match takes the next slot in order and makes the team caption
    /// visible, so the caption stays hidden when no teammate qualifies.
    /// </summary>
    public override void refreshLayout()
    {

        if (isMultiplayerStarting())
        {
            int count = 0;
            foreach (PhotonPlayer member in GameManager.Manager.matchmaking.controller.Members)
            {
                //show only members that are in our team
                if (GameManager.Manager.matchmaking.controller.isPlayerPartOfMyTeam(member.name) && !GameManager.Manager.matchmaking.controller.isPlayerSpectator(member.name) && !GameManager.Manager.IsLocalPlayer(member.name))
                {
                    GameManager.debugLog("showing player in loading: " + member.name);
                    mPlayersItem[count++].showPlayer(member.name, GameManager.Manager.matchmaking.controller.getMemberInfo(member.name), false);
                    //show team text
                    mTeamCaption.hidden = false;
                }
            }
           
        }
    }

    /// <summary>
    /// True only in a multiplayer context with both matchmaking and its controller present; every
    /// multiplayer-specific branch in the form depends on this check.
    /// </summary>
    private bool isMultiplayerStarting()
    {
        return mContext.multiplayer && GameManager.Manager.matchmaking != null && GameManager.Manager.matchmaking.controller != null;
    }

	public override void createLayout()
	{

        //show the level loading image
        if(isMultiplayerStarting() )
        {
            // In multiplayer the background comes from the level toolkit, using the image name
            // built in the constructor.
            mLoadingButton = UIButton.create(mLevelUiToolkit, mLevelNameImage, mLevelNameImage, 0, 0, MAIN_Z);
        }

		//add the background image
        else
        {
            mLoadingButton = UIButton.create(mTutorialUiToolkit, "loading_landscape.png", "loading_landscape.png", 0, 0, MAIN_Z);
        }

		// The image's size relative to the screen decides which axis to stretch. For example, a
		// 1000x500 image on a 1024x768 screen gives about 0.65 for height and 0.98 for width. The
		// first branch then sets the height to 768 and the width to (2 - 0.65) * 1000 = 1350,
		// which is kept because it exceeds 1024.
		float heightDiffPercentage = mLoadingButton.height / UI.height;
		float widthDiffPercentage = mLoadingButton.width / UI.width;
		
		//if we have to expand horizontally
		if( heightDiffPercentage < widthDiffPercentage )
		{
			float newHeight = UI.height;
			float newWidth = (1 - heightDiffPercentage + 1) * mLoadingButton.width;
			// The stretched side is clamped so that it never falls below the screen size, keeping
			// the image covering the screen.
			if( newWidth < UI.width ) newWidth = UI.width;
			mLoadingButton.setSize( newWidth, newHeight );
		}
		//we have to expand vertically
		else
		{
			float newWidth = UI.width;
			float newHeight = (1 - widthDiffPercentage + 1) * mLoadingButton.height;
			// The same clamp applies in the vertical case.
			if( newHeight < UI.height ) newHeight = UI.height;
			mLoadingButton.setSize( newWidth, newHeight );
        }

        MyUIForm.mTextCreator.wrapMode = UITextLineWrapMode.MinimumLength;
        // Text wraps at 85% of the screen width, which is 870.4 on a 1024-wide screen.
        MyUIForm.mTextCreator.lineWrapWidth = UI.width - UI.width * SIZE_FACTOR;

		mLoadingButton.positionFromCenter( 0f, 0f );

		//ADD THE LOADING TEXT
		mLoadingCaption = MyUIForm.mTextCreator.addTextInstance( LanguageManager.GetText("labelLoading"), 0f, 0f, 0.85f, 4, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLoadingCaption.positionFromTop( 0.035f );
		mLoadingCaption.hidden = true;
		
        //ADD THE TITLE TEXT
        mTitleCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelPrepare"), 0f, 0f, 0.65f, 4, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mTitleCaption.positionFromTop(0.1f);
        mTitleCaption.hidden = true;

      
        //ADD GAME TYPE TEXT
        float top = 0.03f;
        // Created hidden at the same top-left position as the game mode caption.
        mGameModeCaption1 = MyUIForm.mTextCreator.addTextInstance("bonne journee mon amigo donde quiere ir para la tarde querido??!!", 0f, 0f, 0.65f, 4, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mGameModeCaption1.positionFromTopLeft(top, LEFT_POSITION);

        mGameModeCaption1.hidden = true;

        // The game mode id indexes both MyConfig.GameModesTitle and, further down,
        // MyConfig.GameModesTimeLimit.
        mGameModeCaption = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelGamemode"), LanguageManager.GetText(MyConfig.GameModesTitle[mContext.gameModeId] )), 0f, 0f, 1.5f, 4, Color.yellow, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mGameModeCaption.positionFromTopLeft( top, LEFT_POSITION );
		mGameModeCaption.hidden = !mContext.multiplayer;

        // Captions stack downward from a running top offset: the mode caption sits at 0.03, the
        // level at 0.13, the duration at 0.19 and the team caption at 0.29.
        top += 0.1f;
		//ADD LEVEL NAME TEXT
		mLevelLabel = MyUIForm.mTextCreator.addTextInstance(string.Format(LanguageManager.GetText("labelLevel"), LanguageManager.GetText(mConfig.getLevelTitle(mContext.levelName))), 0f, 0f, 0.85f, 4, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLevelLabel.positionFromTopLeft( top, LEFT_POSITION );
		mLevelLabel.hidden = !mContext.multiplayer;
		
		top += 0.06f;

        mDurationLabel = MyUIForm.mTextCreator.addTextInstance(string.Format( LanguageManager.GetText("labelDuration"), MyConfig.GameModesTimeLimit[mContext.gameModeId]), 0f, 0f, 0.65f, 4, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mDurationLabel.positionFromTopLeft( top, LEFT_POSITION );
		mDurationLabel.hidden = true;
		top += 0.1f;

		mTeamCaption = MyUIForm.mTextCreator.addTextInstance(LanguageManager.GetText("labelYourTeam"), 0f, 0f, 0.65f, 4, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mTeamCaption.positionFromTopLeft( top, LEFT_POSITION );
		mTeamCaption.hidden = true;

        bool isRedTeam = false;
        // The team label reads red only when the local player is in team 1 of a live matchmaking
        // controller; in every other case, including single player, it reads green.
        if (mContext.multiplayer && GameManager.Manager.matchmaking != null && GameManager.Manager.matchmaking.controller != null && GameManager.Manager.matchmaking.controller.isPlayerPartOfTeam1(GameManager.Manager.PlayerName))
            isRedTeam = true;
        mTeamColor = MyUIForm.mTextCreator.addTextInstance(isRedTeam  ? LanguageManager.GetText("labelRedTeam") : LanguageManager.GetText("labelGreenTeam"), 0f, 0f, 0.85f, 4, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mTeamColor.positionCenter();
		mTeamColor.hidden = true;
		
		mRadarButton = UIButton.create( UI.firstToolkit, "radar.png", "radar.png", 0, 0, 4 );
		mRadarButton.centerize();
		
		mArrowButton = UIButton.create( UI.firstToolkit, "radar_arrow.png", "radar_arrow.png", 0, 0, 3 );
		mArrowButton.centerize();
        // Unity's integer Random.Range excludes its upper bound, so this picks one of the keys
        // labelHint1 to labelHint6.
        string hintText = LanguageManager.GetText("labelHint" + Random.Range(1, 7));
        if (GameManager.Manager.gameInfo != null && mContext.multiplayer)
        {
            // For game mode ids 4 and 2 in multiplayer, the random hint is replaced with a single
            // fixed hint.
            if (GameManager.Manager.gameInfo.gameModeId == 4 || GameManager.Manager.gameInfo.gameModeId == 2)
                hintText = LanguageManager.GetText("labelHintWolf");
        }
        mHintLabel = MyUIForm.mTextCreator.addTextInstance(hintText , 0f, 0f, 0.65f, 4, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        mHintLabel.positionFromCenter(0.4f, 0f);
        // The hint shows only when no multiplayer match is starting.
        mHintLabel.hidden = isMultiplayerStarting();

		
		//calculate the radar size
		int radarSize = (int)(UI.width * SIZE_FACTOR);
		float imagesHeight = radarSize;

		
		mRadarButton.setSize( radarSize, imagesHeight );
		mArrowButton.setSize( radarSize, imagesHeight );
		
		//position them both
		mRadarButton.positionFromCenter(0.2f, 0f);
		mArrowButton.positionFromCenter(0.2f, 0f);
		
		mRadarButton.hidden = true;
		mArrowButton.hidden = true;
		
		//add the showcase anim
		mLoadingAnim = UI.firstToolkit.addSprite( "anim1.png", 0, 0, 4 );
		mLoadingAnim.positionFromTopRight( LEFT_POSITION, LEFT_POSITION );
		// Ten frames are listed, each shown for 0.2 seconds.
		mLoadingAnim.addSpriteAnimation( "anim", 0.2f, "anim1.png", "anim2.png", "anim3.png", "anim4.png", "anim5.png", "anim6.png", "anim7.png", "anim8.png","anim9.png","anim10.png");
		mLoadingAnim.playSpriteAnimation( "anim", 10000 );

        //create players list
        if (isMultiplayerStarting() && mContext.teamGamePlay )
        {
            // The first row starts just below the team caption; the position's y is negated to
            // turn it into a top offset.
            int topPos = (int)(-mTeamCaption.position.y + mTeamCaption.height);
            for (int i = 0; i < mPlayersItem.Length; i++)
            {
                mPlayersItem[i] = new MyUIPlayerItem(this, false, false, true, false, false, false, false, false);
                mPlayersItem[i].create(FIRST_COLUMN_LEFT, 0, topPos, 4);

                // Each following row moves down by the previous row's button height plus the
                // scaled spacing.
                topPos += (int)mPlayersItem[i].mPlayersButton.height + ROW_SPACING;
            }
        }
	}
	
    public override void preDestroy()
    {
        base.preDestroy();
        // Player name info is cleared after the base class teardown.
        MyUI.clearPlayerNameInfo();
    }


    public override void destroy()
	{
        base.destroy();
        // Unloads the level toolkit if the constructor recorded one, and otherwise unloads the
        // tutorial toolkit.
        if (!string.IsNullOrEmpty(mLevelUiToolkitName))
        {
            UI.unloadUIToolkit(mLevelUiToolkitName);
        }
        else
        {
            UI.unloadUIToolkit("UIToolkit_tutorial");
        }

		// The animation is stopped and removed before its sprite is destroyed.
		mLoadingAnim.stopSpriteAnimation("anim");
		mLoadingAnim.destroyAnimation("anim");
		mLoadingAnim.destroy();
		mLoadingAnim = null;

        processAlpha(false, null);

		mLoadingButton.destroy();
		mLoadingButton = null;

		mLoadingCaption.destroy();
        mLoadingCaption = null;

        mTitleCaption.destroy();
        mTitleCaption = null;
		
		mTeamCaption.destroy();
		mTeamCaption = null;
		
		mTeamColor.destroy();
		mTeamColor = null;
		
        mGameModeCaption.destroy();
        mGameModeCaption = null;

        mGameModeCaption1.destroy();
        mGameModeCaption1 = null;

		mDurationLabel.destroy();
		mDurationLabel = null;
		
		mLevelLabel.destroy();
		mLevelLabel = null;
		
		mArrowButton.destroy();
		mArrowButton = null;
		
		mRadarButton.destroy();
		mRadarButton = null;

        mHintLabel.destroy();
        mHintLabel = null;

        // Only the slots createLayout filled are destroyed.
        for (int i = 0; i < mPlayersItem.Length; i++)
        {
            if (mPlayersItem[i] != null)
                mPlayersItem[i].destroy();
        }
    }
	
	/// <summary>
	/// Moves every widget's alpha one step up or down, using SIZE_FACTOR (0.15) as the step size;
	/// this is the same constant that sets the radar size and the wrap width. The teammate rows are
	/// stepped first.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{

        base.updateWidgetsAlpha( aDecrease );

        for (int i = 0; i < mPlayersItem.Length; i++)
        {
            if (mPlayersItem[i] != null)
                mPlayersItem[i].updateWidgetsAlpha(aDecrease);
        }

		if( aDecrease )
		{
			mLoadingButton.decreaseAlpha( SIZE_FACTOR );
			mLoadingCaption.decreaseAlpha( SIZE_FACTOR );
            mTitleCaption.decreaseAlpha(SIZE_FACTOR);
			mLoadingAnim.decreaseAlpha( SIZE_FACTOR );
			mTeamCaption.decreaseAlpha( SIZE_FACTOR );
			mTeamColor.decreaseAlpha( SIZE_FACTOR );
			mGameModeCaption.decreaseAlpha( SIZE_FACTOR );
			mDurationLabel.decreaseAlpha( SIZE_FACTOR );
			mLevelLabel.decreaseAlpha( SIZE_FACTOR );
			mArrowButton.decreaseAlpha( SIZE_FACTOR );
			mRadarButton.decreaseAlpha( SIZE_FACTOR );
            mHintLabel.decreaseAlpha(SIZE_FACTOR);
		}
		else
		{
			mLoadingButton.increaseAlpha( SIZE_FACTOR );
			mLoadingCaption.increaseAlpha( SIZE_FACTOR );
            mTitleCaption.increaseAlpha(SIZE_FACTOR);
			mLoadingAnim.increaseAlpha( SIZE_FACTOR );
			mTeamCaption.increaseAlpha( SIZE_FACTOR );
			mTeamColor.increaseAlpha( SIZE_FACTOR );
			mGameModeCaption.increaseAlpha( SIZE_FACTOR );
			mDurationLabel.increaseAlpha( SIZE_FACTOR );
			mLevelLabel.increaseAlpha( SIZE_FACTOR );
			mArrowButton.increaseAlpha( SIZE_FACTOR );
			mRadarButton.increaseAlpha( SIZE_FACTOR );
            mHintLabel.increaseAlpha(SIZE_FACTOR);
		}

	}
	
	/// <summary>
	/// Sets an absolute alpha on the teammate rows and every listed widget, rather than stepping it
	/// as updateWidgetsAlpha does.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
        for (int i = 0; i < mPlayersItem.Length; i++)
        {
            if (mPlayersItem[i] != null)
                mPlayersItem[i].setWidgetsAlpha(aPercentage);
        }
        mLoadingButton.setAlpha( aPercentage );
        mLoadingCaption.setAlpha( aPercentage );
        mTitleCaption.setAlpha(aPercentage);
        mLoadingAnim.setAlpha( aPercentage );
        mTeamCaption.setAlpha( aPercentage );
        mTeamColor.setAlpha( aPercentage );
        mGameModeCaption.setAlpha( aPercentage );
        mDurationLabel.setAlpha( aPercentage );
        mLevelLabel.setAlpha( aPercentage );
        mArrowButton.setAlpha( aPercentage );
        mRadarButton.setAlpha( aPercentage );
        mHintLabel.setAlpha(aPercentage);
	}
}
