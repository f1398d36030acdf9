/*
 * Assembles the end-of-game screen as a vertical stack: a status header, an optional list of the
 * session's marks, a share title and the result buttons. After sorting the stack it derives the
 * area the share button captures and animates everything in with staggered delays. It then records
 * the session through analytics events, a Facebook score, a saved player file, a leaderboard
 * update and server sync. Last it stores a Result game state holding the chosen icon.
 */
using UnityEngine;
using System.Collections.Generic;
using Alpha;
using Alpha.Bindings;

public class ResultControl : KGUI
{
	private const int ELEMENTS_LIST_OFFSET = 7;
	
	private StackPanel _panel;
	private ResultStatus _result;	
	
	private StackPanel _elements;
	private RectMesh _elementsBack;
	private KText _share;
	
	private ResultButtons _buttons;
	
	private int _icon = -1;

    /// <summary>
    /// A value of -1 lets the header pick a random icon; any other value is used as the icon index.
    /// </summary>
    public void Load(int i) 
	{
		_icon = i;
		Load();
	}

    public override void Load()
    {
        transform.Translate(Help.ScreenCenter.x, Help.ScreenCenter.y, -0.2f);

        _panel = gameObject.AddComponent<StackPanel>();

        _result = new GameObject("Header").AddComponent<ResultStatus>();
        // ResultStatus returns the icon it actually used, so a random pick replaces -1 before it
        // is saved in the game state at the end.
        _icon = _result.Load(_icon);
        _panel.AddChild(_result);

        // With no marks the header gets a 50-unit bottom offset instead of a list, and _elements
        // and _elementsBack stay null; later code tests _elements for this.
        if (GameSession.Current.Marks.Count > 0)
        {
            _elements = new GameObject("Elements").AddComponent<StackPanel>();
            _elements.Offset = ELEMENTS_LIST_OFFSET;
            _elements.VerticalMargin = 30;
            _elements.transform.Translate(0, 0, -2);

            for (int i = 0; i < GameSession.Current.Marks.Count; i++)
            {
                TextTile tile = new GameObject("Element" + i).AddComponent<TextTile>();
                tile.Text = LangLibrary.GetText(GameSession.Current.Marks[i]);
                tile.Color = Color.black;
                tile.FontPath = "Fonts/MyriadPro";
                tile.FontSize = 30;
                tile.Width = (int)(Help.ScreenSize.x * 0.8f);
                tile.Load();

                _elements.AddChild(tile);
            }

            _elements.Sort();
            _panel.AddChild(_elements);

            _elementsBack = new GameObject("Back").AddComponent<RectMesh>();
            _elementsBack.transform.parent = _elements.transform;
            _elementsBack.transform.localPosition = new Vector3(0, 0, 0.1f);
            // The back is 14 wider than the list and (7 - 30) * 2 = -46 in height. It starts fully
            // transparent, and AnimateIn fades it in.
            _elementsBack.Build(_elements.Size +
                new Vector3(14, (ELEMENTS_LIST_OFFSET - _elements.VerticalMargin) * 2, 0), Palette.MiddleGray);
            _elementsBack.Color = new Color(_elementsBack.Color.r, _elementsBack.Color.g, _elementsBack.Color.b, 0);
        }
        else
        {
            _result.BottomOffset = 50;
        }

        _share = new GameObject("ShareTitle").AddComponent<KText>();
        _share.Color = Color.black;
        _share.Text = LangLibrary.GetText("Result.Share");
        _share.FontPath = "Fonts/Rodchenko";
        _share.FontSize = 22;
        _share.Load();
        _panel.AddChild(_share);

        // Кнопки
        _buttons = new GameObject("Buttons").AddComponent<ResultButtons>();
        // The crown exists only after the share title's flip-in callback, so a close before then
        // finds it null.
        _buttons.OnResultClose += () =>
        {            
            if (_result.RecordCrown != null)
            {
                _result.RecordCrown.StopAllActions();                
            }
        };
        _buttons.Load();
        _panel.AddChild(_buttons);

        _panel.Sort();

        // The VerticalMargin terms cancel, so with a list the bracket is buttons + share + panel
        // offset - header - list back - twice the panel offset. Half of it is added to the panel's
        // y.
        float sx = 2, sy = _panel.transform.position.y +
            (_buttons.Size.y + _share.Size.y + _panel.Offset - _result.Size.y + (_elements != null ? _elements.VerticalMargin - _elementsBack.Size.y - _elements.VerticalMargin - (_panel.Offset * 2) : 0)) * 0.5f;

        // The rect leaves 2 units at each side and is as tall as the header plus, when a list
        // exists, its back, one margin and twice the panel offset.
        Rect rect = new Rect(sx, sy, Help.ScreenSize.x - 4, _result.Size.y + (_elements != null ? _elementsBack.Size.y + _elements.VerticalMargin + (_panel.Offset * 2) : 0));

        _buttons.ScreenshotRect = rect;

        base.Load();

        AnimateIn();

        Flurry.LogEvent("Gameplay_OnceTurnsCount", "Count", GameSession.Current.Turns.ToString());
        Flurry.LogEvent("Gameplay_TotalTurnsCount", "Count", Player.RealPlayer.TotalTurns.ToString());
        Flurry.LogEvent("Gameplay_OnceSpentMoney", "Count", Player.RealPlayer.MoneySpend.ToString());
        Flurry.LogEvent("Gameplay_TotalSpentMoney", "Count", Player.RealPlayer.TotalMoneySpend.ToString());
        Flurry.LogEvent("Gameplay_OnceConspiracyCount", "Count", Player.RealPlayer.PlotsCount.ToString());
        Flurry.LogEvent("Gameplay_TotalConspiracyCount", "Count", Player.RealPlayer.TotalPlotsCount.ToString());
        Flurry.LogEvent("Gameplay_RedFractionsCount", "Count", Player.RealPlayer.RedFactionsCount.ToString());
        
        foreach (Faction faction in Factions.Instance.All)
        {            
            Flurry.LogEvent("Gameplay_OnceAudienceCount", faction.KeyName, Player.RealPlayer.GetAudienceCount(faction).ToString());
            Flurry.LogEvent("Gameplay_TotalAudienceCount", faction.KeyName, Player.RealPlayer.GetTotalAudienceCount(faction).ToString());
        }
        
        if (UnityFacebook.Instance.User != null)
        {
            // The score is set and posted only once the user is loaded.
            UnityFacebook.Instance.User.Score = GameSession.Current.Turns;
            UnityFacebook.Instance.SetScores();
        }

        // Прогресс
        Player.RealPlayer.SaveToFile();

        // Обновление лидербордов
        Player.RealPlayer.Leaderboards.UpdateLeaderboard(AssemblySettings.Instance.LeaderboardID_Turns, GameSession.Current.Turns);

        // Синхронизация данных на сервере
        Player.RealPlayer.Synchronize();

        // Сохранение состояния игры
        GameSession.Current.State = new GameState();
        // The saved Result state carries only its type and the icon index under "Icon".
        GameSession.Current.State.Type = GameState.State.Result;   // Состояние - подведение результатов игры
        GameSession.Current.State.Values = new Dictionary<string, SerializableValue>();
        GameSession.Current.State.Values.Add("Icon", _icon);
	}
    
    private void AnimateIn()
    {
		// Delays are 0.1 * t, with t rising once per list row and once for the share title. With
		// three marks the rows start at 0.5, 0.6 and 0.7 and the title at 0.8, and the buttons
		// receive t = 9.
		int t = 5;

		_result.AnimateIn(0.1f);

		if (_elements != null)
		{
	        new ActionMeshRendererTarget((_elementsBack.GetComponent<Renderer>() as MeshRenderer), true).RunAction(
	            new ActionSequence(
	                new ActionDelay(0.1f * t),
	                new ActionColorTo(new Color(_elementsBack.Color.r, _elementsBack.Color.g, _elementsBack.Color.b, 1), 0.3f)));
				
			for (int i = 0; i < _elements.ChildsCount; i++)
			{
				Animations.HorizontalFlipIn(_elements.GetChild(i), 0.1f * t, null);
				
				t++;
			}
		}
        		
        Animations.HorizontalFlipIn(_share, 0.1f * t++, () =>
		{
			// With a Facebook user the crown goes to the stored leader when its score is at least
			// the user's, else to the user. With no user or no picture, it goes over the player's
			// own status icon.
			FBUserData fbLeader = null;
			if (UnityFacebook.Instance.User != null)
			{
				if (UnityFacebook.Instance.Leader != null &&
					UnityFacebook.Instance.Leader.Score >= UnityFacebook.Instance.User.Score)
				{
					fbLeader = UnityFacebook.Instance.Leader;
				}
				else
				{
					fbLeader = UnityFacebook.Instance.User;
				}
			}
			
			if (fbLeader != null && fbLeader.Picture != null)
			{
				_result.LoadFriend(fbLeader.Picture, fbLeader.Score);
			}
			else
			{
				_result.LoadCrown(true);
			}
			
        });
		
		_buttons.AnimateIn(0.1f, t);
	}
}
