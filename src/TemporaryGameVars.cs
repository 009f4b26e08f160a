public static class TemporaryGameVars
{
    // The scene to go back to from a shared scene such as the shop.
    public static string LAST_SCENE = "main menu";
}
