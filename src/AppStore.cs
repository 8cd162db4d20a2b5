using UnityEngine;


public class AppStore
{
    private static AppStore _instance;
	
	// change this to your own url on the apple store
	public string iOSAppStoreDeviceURL = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID"; 	
	public string googlePlayStoreDeviceURL = "market://details?id=com.veldenia.GiantSword";
	
	
	private AppStore()
	{		
		
	}

	/// <summary>       
	/// Gets the instance of the class. Note that if the class does not exist it creates a new one.
	/// </summary>       
	public static AppStore Instance
	{
        get 
		{            
			// Created on first access; the private constructor leaves Instance as the only way to
			// get one.
			if (_instance == null)
            {
                _instance = new AppStore();
            }
            return _instance;
        }
    }
	
	public string StoreDeviceURL
	{
		get 
		{
			// Returns the Google Play URL on every platform.
			return googlePlayStoreDeviceURL;
		}
	}
	
	public void OpenAppStore()
    {		
        Application.OpenURL(StoreDeviceURL);      
    }
}
