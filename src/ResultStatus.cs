/*
 * Builds the result header: a title, a status icon drawn from a fixed list, and counters for the
 * session's turns and money spent, each with a sprite beside it. The owner calls Load, or Load
 * with an index and gets back the index used, and then AnimateIn. Later it calls LoadFriend or
 * LoadCrown, which drop a crown onto a friend's picture or onto the status icon. Size gives the
 * block's extent for the owner's stack layout and for AnimateIn's centring.
 */
using UnityEngine;
using Alpha;


public class ResultStatus : KGUI
{	
	private const int STATUS_ICON_SIZE = 145;
	private const int PANEL_INNER_OFFSET = 20;
	private const int STATUS_PANEL_OFFSET = 80;
	
    /// <summary>
    /// Load returns an index into this array for the caller to save, and its length bounds the
    /// random pick.
    /// </summary>
    private readonly string[] ICONS = {
                                "Abdulla",
                                "Castro",
                                "Chaves",
                                "Cheushesku",
                                "Mao",
                                "Mussolini",
                                "Pinochet",
                                "Stalin",
                                "Sukharto",
                                "TestIcon"
                            };

	
	private KText _status;
	private RectIcon _statusIcon;
	
	private TitledCounter _totalTurns;
	private TitledCounter _totalMoney;	
	private KSprite _turnsIcon;	
	private KSprite _moneyIcon;	
	private FriendControl _friend;
	
	private GameObject _panel;
	
	/// <summary>
	/// Public and null until a crown is loaded; the result screen stops its actions on close.
	/// </summary>
	public KSprite RecordCrown;
	
	private int _icon = -1;
	/// <summary>
	/// Extra height added to Size, set by the owner when no marks list follows.
	/// </summary>
	public int BottomOffset;
	
	public override Vector3 Size
	{
		get
		{
			Vector3 ts = _totalTurns.Size;
			Vector3 ms = _totalMoney.Size;
			
			// Width is the icon, plus the wider counter-and-sprite pair, plus 40. Height is the
			// icon plus the title plus 20 plus BottomOffset. Load must run before this is read.
			float width = STATUS_ICON_SIZE + Mathf.Max(ts.x + _turnsIcon.Size.x, ms.x + _moneyIcon.Size.x) + STATUS_PANEL_OFFSET * 0.5f;
			
			return new Vector3(
				width,
				STATUS_ICON_SIZE + _status.Size.y + PANEL_INNER_OFFSET + BottomOffset,
				0);
		}
	}
	
	public int Load(int i) 
	{
		_icon = i;
		Load();
		
		return _icon;
	}

    public override void Load()
    {
		float countersOffset = STATUS_ICON_SIZE * 0.5f;
        _status = new GameObject("Title").AddComponent<KText>();
        _status.transform.parent = transform;
        // The title sits 145 / 2 + 10 = 82.5 above the panel's centre line.
        _status.transform.localPosition = new Vector3(0, STATUS_ICON_SIZE * 0.5f + 10f, 0);
        _status.Text = LangLibrary.GetText("Result.Title");
        _status.Color = Color.black;
        _status.FontPath = "Fonts/Rodchenko";
        _status.FontSize = 58;
        _status.Load();

        _panel = new GameObject("Panel");
        _panel.transform.parent = transform;

        _statusIcon = new GameObject("Status").AddComponent<RectIcon>();
        _statusIcon.transform.parent = _panel.transform;
        _statusIcon.transform.localPosition = new Vector3(0, 0, 0);
		
		// -1 means no icon chosen yet, so Next picks from 0 to ICONS.Length - 1; any other value
		// indexes the array unchecked.
		if (_icon == -1) 
		{
        	_icon = Help.Random.Next(ICONS.Length);
		}
		
        _statusIcon.Build(new Vector3(STATUS_ICON_SIZE, STATUS_ICON_SIZE, 0),									  
            Palette.Red, "Atlases/Result/Result", ICONS[_icon]);

        // Статистика
        _totalTurns = new GameObject("Turns").AddComponent<TitledCounter>();
        _totalTurns.transform.parent = _panel.transform;
        _totalTurns.TextColor = Palette.Red;
        _totalTurns.TitleColor = Palette.Red;
        _totalTurns.TitleText = LangLibrary.GetText("Result.Turns");
        _totalTurns.Number = GameSession.Current.Turns;
        _totalTurns.Load();
        // Both counters start at 72.5 + 20 = 92.5, the icon's right edge plus 20, one above and
        // one below the centre.
        _totalTurns.transform.localPosition = new Vector3(countersOffset + PANEL_INNER_OFFSET, 39, 0);

        _totalMoney = new GameObject("Money").AddComponent<TitledCounter>();
        _totalMoney.transform.parent = _panel.transform;
        _totalMoney.TitleText = LangLibrary.GetText("Result.Money");
        _totalMoney.Number = Player.RealPlayer.MoneySpend;
        _totalMoney.Load();
        _totalMoney.transform.localPosition = new Vector3(countersOffset + PANEL_INNER_OFFSET, -42, 0);

        // Префиксные иконки
        _turnsIcon = new GameObject("TurnsIcon").AddComponent<KSprite>();
        _turnsIcon.transform.parent = _totalTurns.transform;
        // Each sprite is offset by its counter's inner width plus 20; the money sprite is also
        // lowered by the counter's title height.
        _turnsIcon.transform.localPosition = new Vector3(_totalTurns.InnerSize.x + PANEL_INNER_OFFSET, 10, 0);
        _turnsIcon.CollectionPath = "Atlases/Result/Result";
        _turnsIcon.SpritePath = "TurnsIcon";

        _moneyIcon = new GameObject("MoneyIcon").AddComponent<KSprite>();
        _moneyIcon.transform.parent = _totalMoney.transform;
        _moneyIcon.transform.localPosition = new Vector3(_totalMoney.InnerSize.x + PANEL_INNER_OFFSET, -_totalMoney.GetTitleHeight(), 0);
        _moneyIcon.CollectionPath = "Atlases/Gameplay/Gameplay";
        _moneyIcon.SpritePath = "MoneyIcon";
        _moneyIcon.Color = Color.black;

        base.Load();
    }
	
	public void LoadFriend(Texture2D friendPhoto, int turns)
	{		
        _friend = new GameObject("Friend").AddComponent<FriendControl>();
        _friend.transform.parent = _panel.transform;
        _friend.transform.localPosition = new Vector3(-65, 0, -2);
        _friend.Load(friendPhoto, turns);
        
		// The panel eases right by half the friend control's width over 0.3 s, making room for the
		// picture placed at x = -65.
		new ActionTransformTarget(_panel.transform, true).RunAction(
			new ActionEaseExponentialOut(
				new ActionPositionBy(new Vector3(_friend.Size.x * 0.5f, 0, 0), 0.3f)));
		
		LoadCrown();
	}
	
	/// <summary>
	/// onMe picks the crown's anchor: the status icon raised by 15, or the friend control's crown
	/// position, which needs LoadFriend first.
	/// </summary>
	public void LoadCrown(bool onMe = false)
	{
        RecordCrown = new GameObject("Crown").AddComponent<KSprite>();
        RecordCrown.transform.parent = transform;
        RecordCrown.CollectionPath = "Atlases/Result/Result";
        RecordCrown.SpritePath = "FriendCrown";
        RecordCrown.Load();
        RecordCrown.GetComponent<Renderer>().enabled = false;

        // The crown stays hidden for one second and is then placed at z + 0.1 from its anchor. It
        // eases up 70, shifts 5 along -z and bounces down 25, ending 45 above its anchor.
        RecordCrown.RunAction(
            new ActionSequence(
                new ActionDelay(1),
                new ActionCallFunc((target) =>
                    {
                        RecordCrown.GetComponent<Renderer>().enabled = true;
                        RecordCrown.transform.position = (onMe ? 
							_statusIcon.transform.position + new Vector3(0, 15, 0) : 
							_friend.GetCrownPosition()) + new Vector3(0, 0, 0.1f);
                    }),
                new ActionEaseExponentialOut(
                    new ActionPositionBy(new Vector3(0, 70, 0), 0.3f)),
                new ActionCallFunc((target) =>
                    {
                        RecordCrown.transform.Translate(0, 0, -5);
                    }),
                new ActionEaseBounceOut(
                    new ActionPositionBy(new Vector3(0, -25, 0), 0.3f))));
	}
	
	public void AnimateIn(float timeStep)
	{
        // The screen-width terms cancel, leaving (145 - Size.x) / 2; a 400-wide header gives x =
        // -127.5, which centres the whole block rather than just the icon.
        _panel.transform.localPosition = new Vector3((Help.TargetScreenSize.x + STATUS_ICON_SIZE - Help.TargetScreenSize.x - Size.x) * 0.5f,
			(_status.Size.y + PANEL_INNER_OFFSET) * -0.5f, 0);
		
		// With timeStep 0.1 the title, icon, turns and money start at 0, 0.2, 0.3 and 0.4 s.
		Animations.HorizontalFlipIn(_status, 0, null);
		Animations.VerticalFlipIn(new ActionMeshRendererTarget((_statusIcon.GetComponent<Renderer>() as MeshRenderer), true), timeStep * 2, null);		
		Animations.HorizontalFlipIn(_totalTurns, timeStep * 3, null);
		Animations.HorizontalFlipIn(_totalMoney, timeStep * 4, null);
	}
}
