// Stand-in for Prime31.EtceteraAndroid: the Android photo album picker.
namespace Prime31
{
    public static class EtceteraAndroid
    {
        // The album stand-in "chooses" the image file named by the environment variable
        // GENIE_ALBUM_IMAGE (read now); with none set the user cancels. The answer comes on the next
        // frame through EtceteraAndroidManager's events.
        public static void promptForPictureFromAlbum(string name)
        {
            EtceteraAndroidManager.AnswerAlbumChooser(System.Environment.GetEnvironmentVariable("GENIE_ALBUM_IMAGE"));
        }
    }
}
