/// <summary>
/// Names of the basic tutorials and of the tutorial scenarios they are played in.
/// </summary>
public static class SHTutorialStaticString
{
    public static string TutorialWelcomeGuest = "TutorialWelcomeGuest";
    public static string TutorialIntroduceGoals = "TutorialIntroduceGoals";
    public static string TutorialSwipe = "TutorialSwipe";
    public static string TutorialCurl = "TutorialCurl";
    public static string TutorialvsBot = "TutorialvsBot";

    public static string ScenarioFlick = "Scenario_Flick";
    public static string ScenarioCurl = "Scenario_Curl";
}
