namespace Resources
{
    public static class Constants
    {
        public static class Strings
        {
            /// <summary>
            /// The update check uses plain http, while both service addresses use https.
            /// </summary>
            public const string UpdateURL = "http://www.vendor-service.example/version.xml";
            public const string ServicesInfoURL = "https://www.vendor-service.example/services/info.php";
            public const string ServicesUploadURL = "https://www.vendor-service.example/services/upload.php";

            public const string Hello = "Hello";
        }
    }
}
