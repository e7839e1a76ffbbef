/*
 * Runs the controller tutorial as a step machine driven by tutorialStatus: StartTutorial disables
 * the main menu, hides the ship parts and sets step 0, and Update starts the next step's coroutine
 * when O is pressed. Each step coroutine sets the status to -1 so Update ignores input while it
 * highlights a button on the controller picture, then writes the next instruction and sets the
 * following step number. After step 4 the status is 5, where only A ends the tutorial; A ends it
 * from any step from 0 to 5.
 */
using UnityEngine;
using System.Collections;

public class Tutorial : MonoBehaviour 
{
	//Declaritive information
	public OuyaPlayer observedPlayer;
	
	//Component Links
	public MainMenu mainMenu;
	
	//Internal Logical Variables
	public int tutorialStatus;
	
	//GUI Links
	public tk2dTextMesh helperText;
	public StartCreator startCreator;
	
	//Scene Setup Variables
	public tk2dSprite barcodeSprite;
	public tk2dSprite startingLineSprite;
	public tk2dSprite spinningData1;
	public tk2dSprite spinningData2;
	public tk2dSprite cocoonSprite;
	public tk2dSprite cocoonSpriteFlash;
	public tk2dSprite cockpitFront;
	public tk2dSprite leftWing;
	public tk2dSprite rightWing;
	public tk2dSprite leftWingEngine;
	public tk2dSprite rightWingEngine;
	
	public tk2dSprite controllerSprite;
	public tk2dSprite controllerHiSprite;
	public bool tutorialBit;
	
	public void StartTutorial()
	{
		//Startup
		enabled = true;
		// 0 waits for the first O press; EndTutorial and running steps use -1 so no case matches.
		tutorialStatus = 0;
		mainMenu.enabled = false;
		
		// Every sprite under the cockpit front is hidden before the listed parts are hidden one by
		// one.
		tk2dSprite[] shipBodies = cockpitFront.cachedTransform.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite body in shipBodies)
		{
			body.cachedRenderer.enabled = false;
		}
		
		//Ship Setup
		cocoonSpriteFlash.cachedRenderer.enabled = cockpitFront.cachedRenderer.enabled = leftWing.cachedRenderer.enabled = rightWing.cachedRenderer.enabled = leftWingEngine.cachedRenderer.enabled = rightWingEngine.cachedRenderer.enabled = controllerHiSprite.cachedRenderer.enabled = false;
		
		HelperText("To Start the\nEngine press\nthe 'O' Button");
	}
	
	void HelperText(string message)
	{
		helperText.text = message;
		helperText.Commit();
	}
	
	void Update()
	{
		// Cases 0 to 4 advance on O and quit on A; -1 matches no case, so input is ignored while a
		// step animates.
		switch(tutorialStatus)
		{
		case 0:
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_O, observedPlayer))
				StartCoroutine(coCaseOne());
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_A,observedPlayer))
				EndTutorial ();
			break;
		case 1:
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_O, observedPlayer))
				StartCoroutine(coCaseTwo());
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_A,observedPlayer))
				EndTutorial ();
			break;
		case 2:
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_O, observedPlayer))
				StartCoroutine(coCaseThree());
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_A,observedPlayer))
				EndTutorial ();
			break;
		case 3:
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_O, observedPlayer))
				StartCoroutine(coCaseFour());
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_A,observedPlayer))
				EndTutorial ();
			break;
		case 4:
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_O, observedPlayer))
				StartCoroutine(coCaseFive());
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_A,observedPlayer))
				EndTutorial ();
			break;
		case 5:
			if(OuyaInput.GetButtonDown(OuyaButton.BUTTON_A, observedPlayer))
				EndTutorial ();
			break;
		}
	}
	
	IEnumerator coCaseOne()
	{
		// Blocks input until the highlight animation finishes and status 1 is set.
		tutorialStatus = -1;
		HelperText("To Start the\nEngine press\nthe 'O' Button");
		
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("o-hi");
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.cachedRenderer.enabled = true;
		
		float t = 0;
		float duration = 0.5f;
		
		while(t < duration)
		{
			t += Time.deltaTime;
			if(t >= duration) 
			{
				t = duration;
			}
			// Highlight alpha eases from 0 to 1 over 0.5 s, then stays on for a second before
			// hiding.
			float val = tk2dEasing.Ease(0,1,t/duration);
			controllerHiSprite.color = new Color(1,1,1,val);
			yield return 0;
		}
		
		yield return new WaitForSeconds(1.0f);
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.cachedRenderer.enabled = false;
		
		HelperText("To Accelerate press\nHold the 'O'\nButton");
		
		tutorialStatus = 1;
	}
	
	IEnumerator coCaseTwo()
	{
		tutorialStatus = -1;
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("o-hi");
		controllerHiSprite.cachedRenderer.enabled = true;
		
		float t = 0;
		float duration = 0.5f;
		
		while(t < duration)
		{
			t += Time.deltaTime;
			if(t >= duration) 
			{
				t = duration;
			}
			float val = tk2dEasing.Ease(0,1,t/duration);
			controllerHiSprite.color = new Color(1,1,1,val);
			yield return 0;
		}
		
		// A longer 2 s hold shows the O highlight for accelerating.
		yield return new WaitForSeconds(2.0f);
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.cachedRenderer.enabled = false;
		
		HelperText("To Decelerate press\nHold the 'U'\nButton");
		
		tutorialStatus = 2;
	}
	
	IEnumerator coCaseThree()
	{
		tutorialStatus = -1;
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("u-hi");
		controllerHiSprite.cachedRenderer.enabled = true;
		
		float t = 0;
		float duration = 0.5f;
		
		while(t < duration)
		{
			t += Time.deltaTime;
			if(t >= duration) 
			{
				t = duration;
			}
			float val = tk2dEasing.Ease(0,1,t/duration);
			controllerHiSprite.color = new Color(1,1,1,val);
			yield return 0;
		}
		
		yield return new WaitForSeconds(2.0f);
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.cachedRenderer.enabled = false;
		
		HelperText("To Steer press\n and Hold the\n'Left\nRight' Button");
		
		tutorialStatus = 3;
	}
	
	IEnumerator coCaseFour()
	{
		tutorialStatus = -1;
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("d-lefthi");
		controllerHiSprite.cachedRenderer.enabled = true;
		
		float t = 0;
		float duration = 0.5f;
		
		while(t < duration)
		{
			t += Time.deltaTime;
			if(t >= duration) 
			{
				t = duration;
			}
			float val = tk2dEasing.Ease(0,1,t/duration);
			controllerHiSprite.color = new Color(1,1,1,val);
			yield return 0;
		}
		
		// Highlight alternates left, right, left at 0.5 s intervals to show both steering
		// directions.
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("d-lefthi");
		yield return new WaitForSeconds(0.5f);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("d-righthi");
		yield return new WaitForSeconds(0.5f);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("d-lefthi");
		yield return new WaitForSeconds(0.5f);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("d-lefthi");
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.cachedRenderer.enabled = false;
		
		HelperText("To Shoot press\n the 'R1\nR2' Button");
		
		tutorialStatus = 4;
	}
	
	IEnumerator coCaseFive()
	{
		tutorialStatus = -1;
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("r1-hi");
		controllerHiSprite.cachedRenderer.enabled = true;
		
		float t = 0;
		float duration = 0.5f;
		
		while(t < duration)
		{
			t += Time.deltaTime;
			if(t >= duration) 
			{
				t = duration;
			}
			float val = tk2dEasing.Ease(0,1,t/duration);
			controllerHiSprite.color = new Color(1,1,1,val);
			yield return 0;
		}
		
		// Highlight alternates between R1 and R2 since either button fires.
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("r2-hi");
		yield return new WaitForSeconds(0.5f);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("r1-hi");
		yield return new WaitForSeconds(0.5f);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("r2-hi");
		yield return new WaitForSeconds(0.5f);
		controllerHiSprite.spriteId = controllerHiSprite.GetSpriteIdByName("r1-hi");
		
		controllerHiSprite.color = new Color(1,1,1,0);
		controllerHiSprite.cachedRenderer.enabled = false;
		
		HelperText("DONE! Press A\nto go back.");
		tutorialStatus = 5;
	}
	
	/// <summary>
	/// Returns control to the main menu; a step still running (O pressed with A) stops, and -1 ignores input.
	/// </summary>
	public void EndTutorial()
	{
		// Stopping every coroutine also ends a step that was mid-animation, which would otherwise
		// set a new status after the tutorial closed.
		StopAllCoroutines();
		tutorialStatus = -1;
		mainMenu.enabled = true;
		mainMenu.TutorialsClosedPressed();
		enabled = false;
	}
}
