/*
 * Plays the splash sequence: an overlay fades out, the SplashAnimation object's animation plays
 * after 0.5 s if that object is found, and 1.1 s later GameStart loads asynchronously with the
 * loading bar shown.
 */
using UnityEngine;
using System.Collections;

public class CSplashManager : MonoBehaviour {

	GameObject		m_aniWindow;

	public	UI2DSprite	m_Logo;

	public	UI2DSprite	m_FadeInOut;

	public	UI2DSprite	m_LoadingBar;

	void Awake()
	{
		m_aniWindow = GameObject.Find ("SplashAnimation");	
	}
	void Start()
	{
		StartCoroutine (CoInitManager());
	}

	IEnumerator	CoInitManager()
	{
		m_LoadingBar.gameObject.SetActive(false);

		StartCoroutine(CoFadeIn());

		yield return new WaitForSeconds(0.5f);

		if (m_aniWindow)
		{
			Animation ani =m_aniWindow.GetComponent <Animation>();
			ani.Play();
		}
		
		yield return new WaitForSeconds (1.1f);
		
		StartCoroutine(CoNextLoadLevel("GameStart"));
	}
	
	public IEnumerator	CoNextLoadLevel (string SceneName)
	{
		m_LoadingBar.gameObject.SetActive(true);
		
		AsyncOperation async = Application.LoadLevelAsync (SceneName);
		
		Color	c = m_FadeInOut.color;
		
		while (! async.isDone)
		{
			yield return null;
		}
		
		// Makes the overlay opaque again only once loading has finished.
		c.a = 1;
		
		m_FadeInOut.color = c;
		
	}


	private IEnumerator	CoFadeIn()
	{
		float	alpha = 1;
		Color	c = m_FadeInOut.color;
		
		// At 60 fps alpha reaches zero in about 50 frames. The loop is capped at 100 frames, and
		// alpha is then forced to zero.
		for (int i = 0; i < 100 && 0 < alpha; i++)
		{
			alpha -= Time.deltaTime * 1.2f;
			c.a = alpha;
			m_FadeInOut.color = c;
			
			yield return null;
		}
		
		c.a = 0;
		m_FadeInOut.color = c;

	}
}
