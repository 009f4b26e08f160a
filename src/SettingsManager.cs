public static class SettingsManager
{
    public static int ColorSwitchSelectedBall;
}
