public class tk2dUIExtDemoWindowLevels : tk2dUIExtNavigationElement { public const string NavigationArgKeyPage = "page"; }
