using Alpha;
using UnityEngine;

/// <summary>
/// The quest button, shown over every scene: the status of the quest and the button's fade-in when
/// a game starts.
/// </summary>
public class QuestControl : MonoBehaviour
{
    public enum Status
    {
        Set,
        Completed
    }

    private static QuestControl _instance;

    public static QuestControl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("QuestControl").AddComponent<QuestControl>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    // Kept with the player, so that the next start sees a completed quest
    public Status CurrentStatus
    {
        get { return (Status)Player.RealPlayer.DataRoot.GetInt32("Quest.Status", (int)Status.Set); }
        set { Player.RealPlayer.DataRoot.SetInt32("Quest.Status", (int)value, true); }
    }

    private void Awake()
    {
        gameObject.AddComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0);
    }

    public void FadeInButton()
    {
        new ActionMeshRendererTarget(GetComponent<MeshRenderer>(), true).RunAction(new ActionColorTo(Color.white, 0.3f));
    }
}
