namespace Resources
{
    public static class Constants
    {
        public static class Strings
        {
            /// <summary>
            /// The update check and both service addresses use https.
            /// </summary>
            public const string UpdateURL = "https://www.vendor-service.example/version.xml";
            public const string ServicesInfoURL = "https://www.vendor-service.example/services/info.php";
            public const string ServicesUploadURL = "https://www.vendor-service.example/services/upload.php";

            public const string Hello = "Hello";
        }
    }
}
