/*
 * A square button in the Facebook colour that can swap its label for a waiting indicator while a
 * share runs.
 */
using UnityEngine;

public class SocialButton : KSimpleButton
{
	public const int SIZE = 114;
	
	private UIWaitingIndicator _waitingIndicator;
	
	public override void Load()
	{
		Size = new Vector3(SIZE, SIZE);
		NormalColor = Palette.Facebook;
		
        base.Load();
	}
	
	public bool Waiting
	{
		get
		{
			// Waiting is read from whether the indicator exists, so setting the current value
			// returns early and never creates or destroys a second one.
			return _waitingIndicator != null;
		}
		
		set
		{
			if (value == Waiting)
			{
				return;
			}			
			
			if (value)
			{
				if (Label != null)
				{
					Label.gameObject.SetActive(false);
				}
				
				_waitingIndicator = UIWaitingIndicator.Create();
				_waitingIndicator.transform.parent = transform;
				_waitingIndicator.transform.localPosition = new Vector3(0, -20f, -0.1f);
				_waitingIndicator.LayerId = Layer;
				_waitingIndicator.SortingOrder = SortingOrder;
				
				State = KButton.KButtonState.Disabled;
			}
			else
			{
				if (Label != null)
				{
					Label.gameObject.SetActive(true);
				}
				
				Destroy(_waitingIndicator.gameObject);
				_waitingIndicator = null;
				
				State = KButton.KButtonState.Normal;
			}
		}
	}
}
