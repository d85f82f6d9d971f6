/*
 * Shows a full-screen story picture selected by number, keeping a PNG copy of each one on the
 * device. DownloadImg builds the picture's URL from the gateway URL and the device name and sizes
 * the texture to the screen. If a cached story_N.png exists, it loads that, fits it to the screen
 * height and raises ImgDownloaded with the number. Otherwise LoadImage downloads and unwraps the
 * image, SaveOnDevice writes it as PNG and calls DownloadImg again, so the event is always raised
 * from the cached branch. A failed download or an image of 10 pixels or less on a side raises no
 * event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

public class StoryImg : MonoBehaviour {

	public UITexture ui_texture;
	
	private string _imageURL;
	private int _width;
	private int _height;
	private string _file_name;
	private int _img_number;
	
	public delegate void SendGameEvent(GameEventArgs gea);
	public event SendGameEvent ImgDownloaded;
	
	void Awake() {
	}
	
	public void DownloadImg(int img_number) {
		
		_img_number = img_number;
		
		string device_name = retinaProAtlasController.realDeviceName;
		
		// "/gateway.php" in the gateway URL is replaced by the resources part, then "/Story/", the
		// escaped device name and "/" are appended.
		string story_url = AppConfig.Instance.GATEWAY_URL.Replace("/gateway.php", AppConfig.Instance.RESOURCES_PART_URL) 
			+ "/" + "Story" + "/" + WWW.EscapeURL(device_name) + "/";
		
		_file_name = "story_" + _img_number;
		
		_imageURL = story_url + _file_name + ".jpg";
		
		string store_tmp_path = Application.persistentDataPath;
		string _pngPath = Path.Combine(store_tmp_path,_file_name+".png");
		
		
		
		// Screen size in UI units, used as the texture scale until the real image size is known.
		_width = Mathf.FloorToInt(Screen.width*AppConfig.Instance.pixelSize);
		_height = Mathf.FloorToInt(Screen.height*AppConfig.Instance.pixelSize);
		
		ui_texture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		ui_texture.transform.localPosition = new Vector3(0f,0f,2f);
		ui_texture.transform.localScale = new Vector3(_width,_height,0);
		
		if(File.Exists(_pngPath)){
			
			// The 256x256 size is provisional; LoadImage resizes the texture to the PNG's own
			// dimensions.
			Texture2D _result = new Texture2D(256, 256);
			byte[] _result_png = File.ReadAllBytes(_pngPath);
			_result.LoadImage(_result_png);
			
			ui_texture.material.mainTexture = _result;
			
			// Scales the image so its height fills the screen. Example: screen 1136 high, image
			// 640x568 gives a factor of 2, so 1280x1136, then times pixelSize.
			float texture_size = (float)Screen.height/(float)_result.height;
			ui_texture.transform.localScale = new Vector3(_result.width*texture_size,_result.height*texture_size,1)*AppConfig.Instance.pixelSize;
			
			OnImgCompleted();
			
		} else {
			
			StartCoroutine(LoadImage());
			
		}
		
		
	}
	
	private IEnumerator LoadImage() {
		
		if(!string.IsNullOrEmpty(_imageURL)) {
			
			WWW loadingImage = null;
			try {
				loadingImage = new WWW(_imageURL);
			} catch (Exception e) {
				
				throw e;
				
			}
			
			if(loadingImage != null) {
				
				yield return loadingImage;
				
				if(loadingImage.error == null) {
					
					TextureLoadManagerPromo textureLoadManager = TextureLoadManagerPromo.FindTextureLoadManager();
					TextureLoadManagerPromo.TextureUnwrapper textureUnwrapper = textureLoadManager.CreateTextureUnwrapper(loadingImage);
					yield return StartCoroutine(textureUnwrapper.WaitForUnwrapCompletion());
					
					if(textureUnwrapper.Texture.width > 10 && textureUnwrapper.Texture.height > 10) {
						ui_texture.material.mainTexture = textureUnwrapper.Texture;

						
						SaveOnDevice();

					}
				}
				loadingImage.Dispose();
				loadingImage = null;
				
			}
		}
		
		yield return 0;
		
	}
	
	private void SaveOnDevice() {
		
		Texture2D _tex = new Texture2D(_width,_height,TextureFormat.BGRA32,false);//create a texture2d to have a readable format of the render
		_tex = ui_texture.material.mainTexture as Texture2D;
		
		byte[] _png = _tex.EncodeToPNG();//encode to png
		
		
		string store_tmp_path = Application.persistentDataPath;
		string _pngPath = Path.Combine(store_tmp_path,_file_name+".png");
		File.WriteAllBytes(_pngPath,_png);//save and store
		
		// The PNG now exists, so this call takes the cached branch, which sets the final scale and
		// raises ImgDownloaded.
		DownloadImg(_img_number);
		
	}
	
	/// <summary>
	/// The event is only raised when something has subscribed.
	/// </summary>
	private void OnImgCompleted() {
		if(ImgDownloaded!=null) {
			GameEventArgs gea = new GameEventArgs();
			gea.int_data = _img_number;
			ImgDownloaded(gea);
		}
		
	}
	
}
