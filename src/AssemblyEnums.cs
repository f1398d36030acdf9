// Platforms and devices named by AssemblySettings
public enum TargetPlatform
{
    iOS,
    Android
}

public enum iOSTargetDevice
{
    iPhoneOnly,
    iPadOnly,
    iPhoneAndiPad
}

public enum DeviceFamily
{
    Unknown,
    iPhone4,
    iPhone5,
    iPhone6,
    HdReady,
    FullHd
}
