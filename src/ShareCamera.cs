/*
 * Renders one camera into a 760 by 760 image and saves it as Screenshot.png in the persistent data
 * folder. Awake stores that path and makes the newest instance the Instance. StartCapture returns
 * the path even when no camera is linked, and in that case no file is written.
 */
using UnityEngine;
using System.IO;
 
public class ShareCamera : MonoBehaviour
{
    public Camera camera;
 
		private static ShareCamera _instance;
    public static ShareCamera Instance
    {
        get { return _instance; }
    }
	
		private string imgPath;
		
    void Awake()
    {
				imgPath = Application.persistentDataPath + "/Screenshot.png";
        _instance = this;
    }
		
    public string  StartCapture()
    {
		    float w = 760f;
		    float h = 760f;
			
				if(camera != null) {
					CaptureCamera(camera,new Rect(0,0,w, h));
				}
				
				return imgPath;
    }
 
    Texture2D CaptureCamera(Camera camera, Rect rect)
    {
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
 
        camera.targetTexture = rt;
        camera.Render();
 
        RenderTexture.active = rt;
       
			  Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render texture, which is why rt is made active first.
        screenShot.ReadPixels(rect, 0, 0);
       
   		  screenShot.Apply();
        camera.targetTexture = null;
        RenderTexture.active = null;
        GameObject.Destroy(rt);
 
        byte[] bytes = screenShot.EncodeToPNG();
        File.WriteAllBytes(imgPath, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", imgPath));
 
        return screenShot;
    }
}
