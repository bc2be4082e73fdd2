using System;
using UnityEngine;

namespace Quarafen.Internal
{
    public class JavaHelper
    {
        public JavaHelper()
        {
             
        }

        public static void SetMediaSource(AndroidJavaObject context, AndroidJavaObject mediaPlayer, string mediaPath)
        {
            // Java String copy of the path, passed to Uri.parse and setDataSource; it is replaced
            // by the resolved file path when the content lookup succeeds.
            AndroidJavaObject filePath = new AndroidJavaObject("java.lang.String", mediaPath);

            if (mediaPath.StartsWith("content://"))
            {
                try
                {
                    AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
                    AndroidJavaObject parsedUri = uri.CallStatic<AndroidJavaObject>("parse",filePath);
                    filePath = getMediaPathFromContentUri(context, parsedUri);
                }
                catch(Exception e)
                {
                    QuarafenLogger.LogError(String.Format("[JavaHelper] Error Setting Uri from Content Path :{0}",e.Message));
                }
            }
            
            // Exceptions from the SDK check, from the post-Honeycomb setter, or from the
            // pre-Honeycomb fallback all land in the outer catch, which then tries the file
            // descriptor.
            try
            {
                // Check VERSION and code (For Pre-Honeycomb devices and post honey comb)
                AndroidJavaClass versionClass = new AndroidJavaClass("android.os.Build$VERSION");
                AndroidJavaClass codeClass = new AndroidJavaClass("android.os.Build$VERSION_CODES");

                int sdkInt = versionClass.GetStatic<int>("SDK_INT");
                int honeycomb = codeClass.GetStatic<int>("HONEYCOMB");
 
                if (sdkInt < honeycomb)
                {
                    try
                    {
                        setMediaPlayerDataSourcePreHoneyComb(mediaPlayer, filePath);
                    }
                    catch(Exception e)
                    {
                        QuarafenLogger.LogError(String.Format("Error setting media source:{0}",e.Message));
                        setMediaPlayerDataSourcePostHoneyComb(context, mediaPlayer, filePath);
                    }
                }
                else
                {
                    setMediaPlayerDataSourcePostHoneyComb(context, mediaPlayer, filePath);
                }
            }
            catch(Exception e)
            {
                QuarafenLogger.LogError("[JavaHelper] Error 2: " + e);
                try
                {
                    setMediaPlayerDataSourceUsingFileDescriptor(mediaPlayer, filePath);
                }
                catch(Exception ex)
                {
                    QuarafenLogger.LogError("[JavaHelper] Error 3: " + ex);
                }
            }
        }

        private static void setMediaPlayerDataSourcePreHoneyComb(AndroidJavaObject mediaPlayer, AndroidJavaObject filePath)
        {
            // Old method - used with Pre-Honeycomb devices
            mediaPlayer.Call("reset");
            // The reset just above returns the player to the Idle state, where setDataSource is
            // accepted; the other two setters reset first as well.
            mediaPlayer.Call("setDataSource",filePath);
        }

        private static void setMediaPlayerDataSourcePostHoneyComb(AndroidJavaObject context, AndroidJavaObject mediaPlayer, AndroidJavaObject filePath)
        {
            // New method - options for setting a Uri
            AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
            // Uri.encode percent-escapes every character outside letters, digits and _-!.~'()*,
            // slashes included, so /a b.mp4 becomes %2Fa%20b.mp4 before parse wraps it.
            AndroidJavaObject encoded = uri.CallStatic<AndroidJavaObject>("encode", filePath);
            AndroidJavaObject parse = uri.CallStatic<AndroidJavaObject>("parse", encoded);
 
            mediaPlayer.Call("reset");
            mediaPlayer.Call("setDataSource",context,parse);
        }

        private static void setMediaPlayerDataSourceUsingFileDescriptor(AndroidJavaObject mediaPlayer, AndroidJavaObject filePath)
        {
            // Method 3 - Using a file descriptor on the media player
            AndroidJavaObject path = new AndroidJavaObject("java.io.File",filePath);
            AndroidJavaObject inputStream = new AndroidJavaObject("java.io.FileInputStream",path);
            // The stream is closed in finally whether setDataSource succeeds or throws.
            AndroidJavaObject fileDescriptor = inputStream.Call<AndroidJavaObject>("getFD");
 
            try
            {
                mediaPlayer.Call("reset");
                mediaPlayer.Call("setDataSource",fileDescriptor);
            }
            finally
            {
                inputStream.Call("close");
            }
        }

        private static AndroidJavaObject getMediaPathFromContentUri(AndroidJavaObject context, AndroidJavaObject contentUri)
        {
            // Get Media Path from content Uri
            AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
            AndroidJavaClass stringClass = new AndroidJavaClass("java.lang.String");
            // Builds a one-element java String[] through reflection and stores the
            // MediaStore.Video.Media.DATA column name in it, as the query's projection.
            AndroidJavaObject filePathColumn = arrayClass.CallStatic<AndroidJavaObject>("newInstance",stringClass,1);
            AndroidJavaClass mediaClass = new AndroidJavaClass("android.provider.MediaStore$Video$Media");
            AndroidJavaObject mediaStore = mediaClass.GetStatic<AndroidJavaObject>("DATA");
            arrayClass.CallStatic("set",filePathColumn,0,mediaStore);
            AndroidJavaObject contentResolver = context.Call<AndroidJavaObject>("getContentResolver");
            // No selection, arguments or sort order are given, so the query depends on the Uri
            // alone.
            AndroidJavaObject cursor = contentResolver.Call<AndroidJavaObject>("query", contentUri, filePathColumn, null, null, null);
            try
            {
                // Only the first row is read; the DATA column index is looked up by name, and the
                // cursor is closed in finally.
                cursor.Call("moveToFirst");
                int columnIndex = cursor.Call<int>("getColumnIndexOrThrow", mediaStore);
                return cursor.Call<AndroidJavaObject>("getString", columnIndex);
            }
            finally
            {
                cursor.Call("close");
            }
        }
    }
}
