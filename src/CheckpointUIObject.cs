/*
 * A map checkpoint that, once the game is finished, selects its stage and section on click and
 * refreshes the menu; it can also tint itself to checkpointColor at once or through a tween.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CheckpointUIObject : MonoBehaviour
{
	public int stageId;
	public int sectionId;
	public SpriteRenderer checkpointImage;
	public Color checkpointColor;
	MenuController menuController;
	public void Start()
	{
		menuController = GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>();
	}

	public void OnMouseDown()
	{
		// OnMouseDown needs a collider on this object; the car index is stageId - 1, so stage 1
		// selects car 0.
		if (GameData.IsGameFinished == true)
		{
			menuController.musicController.PlayClickSound();
			
			GameData.SetActualLevelId(stageId);
			GameData.SetActualSectionId(sectionId);
			GameData.SetActualCarIndex(stageId - 1);			//Karren während Karriere müssen frei wählbar sein, darum abhänging von Stufe                        
			menuController.SetActualCar();
			menuController.SetMapAfterGameEnd();
			menuController.SetUpgradePanels();
			menuController.SetStageName();
		}
	}
	public void SetCheckpoint()
	{
		checkpointImage.color = checkpointColor;
	}

	public void AnimateCheckPoint(float delay)
	{
		// Fades from the current color to checkpointColor over 0.4 s after the given delay.
		LeanTween.value(gameObject, checkpointImage.color, checkpointColor, 0.4f).setOnUpdate((Color color) => checkpointImage.color = color).setDelay(delay);
	}
}
