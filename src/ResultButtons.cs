/*
 * Builds the result screen's menu, retry and share buttons. Menu, retry and the back button all
 * hand a scene-switch action to OnClose. OnClose fires OnResultClose and shows a rate dialog
 * unless the player has already rated. It then shows the full-version step, which disables all
 * three buttons and runs the action. The share button captures ScreenshotRect, which the owner
 * sets after Load, and shares it with a message built from the turn count.
 */
using UnityEngine;
using System;
using Alpha;
using Alpha.Bindings;


public class ResultButtons : KGUI, IBackCatcher
{
	
	private const float X_SOCIAL_MARGIN = 12f;
	private const float Y_SOCIAL_MARGIN = 20f;
	
	private SocialButton _shareButton;	
	private KSimpleButton _menuButton;
	private KSimpleButton _againButton;
	
	public Rect ScreenshotRect;
	public Action OnResultClose;
	
	/// <summary>
	/// The menu and retry buttons are each 280 by 114; the layout and Size below are derived from
	/// it.
	/// </summary>
	private static readonly Vector3 BUTTONS_SIZE = new Vector3(280, 114, 0);
	
	
	
	public override void Load()
	{
		_menuButton = new GameObject("MenuButton").AddComponent<KSimpleButton>();
		_menuButton.transform.parent = transform;
		_menuButton.NormalColor = Color.black;
		_menuButton.TextColor = Color.white;
		_menuButton.Text = LangLibrary.GetText("Result.Menu");
		_menuButton.FontPath = "Fonts/Rodchenko";
		_menuButton.FontSize = 40;
		_menuButton.Size = BUTTONS_SIZE;
		_menuButton.Load();
		_menuButton.OnPressed += (sender, e) =>
		{
			Flurry.LogEvent("GameResult_Close", "Decision", "Exit");
			OnClose(() => GoToMainMenu());
		};
		
		_againButton = new GameObject("AgainButton").AddComponent<KSimpleButton>();
		_againButton.transform.parent = transform;
		_againButton.transform.Translate(BUTTONS_SIZE.x * 0.5f + 2, 0, 0);
		_againButton.NormalColor = Palette.Red;
		_againButton.TextColor = Color.white;
		_againButton.Text = LangLibrary.GetText("Result.Again");
		_againButton.FontPath = "Fonts/Rodchenko";
		_againButton.FontSize = 40;
		_againButton.Size = BUTTONS_SIZE;
		_againButton.Load();
		_againButton.OnPressed += (sender, e) =>
		{
			Flurry.LogEvent("GameResult_Close", "Decision", "Retry");
			OnClose(() =>
			{				
				SoundManager.Instance.PlaySfx("Audio/SFX/ui_click_play", false);
				
				QuestControl.Instance.FadeInButton();
				
				Help.ResetGame();				
				
				SceneTranslatorManager.Instance.SwitchScene(
				"Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
			});
		};
		
		_shareButton = new GameObject("Facebook").AddComponent<SocialButton>();
		_shareButton.transform.parent = transform;		
		_shareButton.OnPressed += (object sender, EventArgs args) =>
		{
			// Waiting disables the button and shows an indicator until the screenshot callback
			// below resets it.
			_shareButton.Waiting = true;			
			SceneController.Instance.TakeScreenshot(ViewType.World, ScreenshotRect, tex =>
			{
				int turns = GameSession.Current.Turns;				
				// GetNumeral picks one of three keys by the turn count, and the chosen format
				// string receives the count.
				string result = string.Format(LangLibrary.GetNumeral(turns, "Share.ResultOne", "Share.ResultFew", "Share.ResultMany"), turns);
				result = result + "\n" + AssemblySettings.Instance.GetApplicationHTTPUrl(AssemblySettings.Instance.ITunes_AppID);
				
				ShareUtil.Share(result, tex);				
				_shareButton.Waiting = false;
			});
		};
		_shareButton.FontPath = "Fonts/Rodchenko";
		_shareButton.FontSize = 40;		
		_shareButton.Text = LangLibrary.GetText("Result.Share").Split(' ')[0]; // Заглушка
		_shareButton.Load();
		// Set after Load, so it replaces the 114-by-114 size SocialButton.Load assigns: the share
		// button ends up 350 wide and 114 tall.
		_shareButton.Size = new Vector3(350, SocialButton.SIZE);
		
		
		// Расположение всех элементов
		_menuButton.transform.localPosition = new Vector3(-(_againButton.Size.x + X_SOCIAL_MARGIN) * 0.5f, -(_shareButton.Size.y + Y_SOCIAL_MARGIN) * 0.5f, 0);
		_againButton.transform.localPosition = new Vector3((_menuButton.Size.x + X_SOCIAL_MARGIN) * 0.5f, -(_shareButton.Size.y + Y_SOCIAL_MARGIN) * 0.5f, 0);
		
		_shareButton.transform.localPosition = new Vector3(0, (_menuButton.Size.y + Y_SOCIAL_MARGIN) * 0.5f);
		
		base.Load();
	}
	
	private void GoToMainMenu()
	{
		SoundManager.Instance.PlayMusic("Audio/BGM/Dictator_menu_theme_loud");
					
		SceneTranslatorManager.Instance.SwitchScene(
			"MainMenu", new LinearSceneTranslator(LinearSceneTranslator.Type.Right));
	}
	
	
	
	/// <summary>
	/// Each read returns a new delegate that takes the menu button's route to the main menu without
	/// logging an event.
	/// </summary>
	public Action OnBackButtonPressed 
	{ 
		get 
		{ 
			return delegate 
			{
				OnClose(() => GoToMainMenu());
			};
		} 
	}
	
	private void OnClose(Action closeAction)
	{
		BackButtonHelper.Instance.Free(this);
		
		if (OnResultClose != null)
		{
			OnResultClose();
		}
		
		if (Player.RealPlayer.IsApplicationRated){
			ShowFullVersionDialog(closeAction);
		}
		else
		{
			SceneController.Instance.DialogsPool.ShowDialog(
				RateItDialog.Show(() => ShowFullVersionDialog(closeAction))
				);
		}
    }

    private void ShowFullVersionDialog(Action closeAction)
    {
		_menuButton.State = KButton.KButtonState.Disabled;
		_againButton.State = KButton.KButtonState.Disabled;
		_shareButton.State = KButton.KButtonState.Disabled;
		
		// In the free build the dialog's callback plays an ad video and runs closeAction whatever
		// result the video reports; otherwise closeAction runs at once.
		if (AssemblySettings.Instance.IsFree)
		{
			SceneController.Instance.DialogsPool.ShowDialog(FullVersionDialog.Show(() =>
            {
                AdHelper.ShowVideo((res) =>
                {
                    closeAction();
                });
            }));
		}
		else
		{
			closeAction();
		}		
	}
	
	public override Vector3 Size
	{
		get
		{
			// With the defaults this is 280 + 280 + 12 = 572 wide and 114 + 114 + 20 = 248 tall.
			return new Vector3(
				_menuButton.Size.x + _againButton.Size.x + X_SOCIAL_MARGIN, 				
				_menuButton.Size.y + _shareButton.Size.y + Y_SOCIAL_MARGIN,
				0);
		}
	}
	
	public void AnimateIn(float timeStep, int t)
	{		
		BackButtonHelper.Instance.Add(this);		
		
		// The left argument reads t before t++ takes effect, so each delay falls in [timeStep*t,
		// timeStep*t + 0.3] and the next button uses t + 1. With timeStep 0.1 and t = 9 the ranges
		// are [0.9, 1.2], [1.0, 1.3] and [1.1, 1.4].
		Animations.HorizontalFlipIn(_shareButton, UnityEngine.Random.Range(timeStep * t, timeStep * t++ + 0.3f), null);		
		Animations.HorizontalFlipIn(_menuButton, UnityEngine.Random.Range(timeStep * t, timeStep * t++ + 0.3f), null);
		Animations.HorizontalFlipIn(_againButton, UnityEngine.Random.Range(timeStep * t, timeStep * t++ + 0.3f), () => { SceneController.Instance.TouchEnabled = true; });
	}
}
