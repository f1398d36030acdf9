// Stand-in for the SponsorPay plugin's behaviour: it makes the plugin and hands it the frames on
// which it answers.
using SponsorPay;
using UnityEngine;

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
    private static SponsorPayPlugin _plugin;

    public static SponsorPayPlugin PluginInstance
    {
        get { return _plugin; }
    }

    private void Awake()
    {
        _plugin = new SponsorPayPlugin();
    }

    private void Update()
    {
        _plugin.Pump();
    }
}
