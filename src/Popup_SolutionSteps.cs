/*
 * Lets the player reveal a level's solution for bulbs from the "solutions" currency. On enable it
 * reads the balance and the step count, picks the one, two or three step layout, and shows either
 * buy or show buttons for each SolutionStep by its id. Every click handler follows one rule: if
 * that solution is owned it is drawn, if bulbs are short the BuySolutions popup opens, and
 * otherwise BuySolution debits the price, records the purchase, broadcasts a refresh and draws it.
 * Type numbers are 0 for Medal, 1 for OneStep, 2 for HalfWay and 3 for FullSolve.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_SolutionSteps : MonoBehaviour {
	public GameObject threeSteps;
	public GameObject twoSteps;
	public GameObject oneStep;
	public List<SolutionStep> solutionSteps;
	public List<UILabel> solutionInventory;

	private int bulbAmount;
	private int steps;
	
	private bool ownsOneStep;
	private bool ownsHalfWay;
	private bool ownsFullSolve;
	private bool ownsMedal;

	private Popup popup;

	private string solutionAchievement = "ACHIEVEMENT_SOLUTION";
	
	void Start () {
		popup = gameObject.GetComponent<Popup>();

		Messenger.AddListener<UIState>("UI Event", OnUIEvent);
	}

	void OnDestroy () {
		Messenger.RemoveListener<UIState>("UI Event", OnUIEvent);
	}

	void OnEnable () {
		if(SolutionManager.Instance) {
			// bulbAmount is read only here. OnUIEvent refreshes the inventory labels but not this
			// value.
			bulbAmount = (int)Unibiller.GetCurrencyBalance("solutions");
			steps = SolutionManager.Instance.GetCurrentLevelsNumberOfSteps();
			oneStep.SetActive(steps == 1);
			twoSteps.SetActive(steps == 2);
			// Any level with three or more steps uses the three-step layout.
			threeSteps.SetActive(steps >= 3);

			ownsOneStep = GameManager.Instance.IsCurrentSolutionPurchased(1);
			ownsHalfWay = GameManager.Instance.IsCurrentSolutionPurchased(2);
			ownsFullSolve = GameManager.Instance.IsCurrentSolutionPurchased(3);
			ownsMedal = GameManager.Instance.IsCurrentSolutionPurchased(0);

			for(int i=0;i<solutionSteps.Count;i++) {
				bool owned = false;
				// Steps whose id matches none of the four names are treated as not owned.
				if(solutionSteps[i].id == "Medal") {
					owned = ownsMedal;
				}else if(solutionSteps[i].id == "OneStep") {
					owned = ownsOneStep;
				}else if(solutionSteps[i].id == "HalfWay") {
					owned = ownsHalfWay;
				}else if(solutionSteps[i].id == "FullSolve") {
					owned = ownsFullSolve;
				}

				SetupStep(
					ref solutionSteps[i].buyButtons,
					ref solutionSteps[i].showButtons,
					ref solutionSteps[i].priceLabels,
					solutionSteps[i].price,
					owned
				);
			}
		}

		// Runs even when SolutionManager is missing, so the inventory labels are always refreshed.
		UpdateSolutionAmount();
	}

	public void OnClickClose () {
		popup.PopOut();
	}

	public void ClickedOneStepSolution () {
		int price = GetPrice("OneStep");
		if(ownsOneStep) {
			DrawSolution(1);
		}else if(bulbAmount < price) {
			UIManager.Instance.PopIn("BuySolutions");
		}else{
			BuySolution(1,price);
		}
	}

	public void ClickedHalfWaySolution () {
		int price = GetPrice("HalfWay");
		if(ownsHalfWay) {
			DrawSolution(2);
		}else if(bulbAmount < price) {
			UIManager.Instance.PopIn("BuySolutions");
		}else{
			BuySolution(2,price);
		}
	}

	public void ClickedFullSolution () {
		int price = GetPrice("FullSolve");
		if(ownsFullSolve) {
			DrawSolution(3);
		}else if(bulbAmount < price) {
			UIManager.Instance.PopIn("BuySolutions");
		}else{
			BuySolution(3,price);
		}
	}

	public void ClickedMedalSolution () {
		int price = GetPrice("Medal");
		if(ownsMedal) {
			DrawSolution(0);
		}else if(bulbAmount < price) {
			UIManager.Instance.PopIn("BuySolutions");
		}else{
			BuySolution(0,price);
		}
	}

	/// <summary>
	/// An unknown id yields a price of 0.
	/// </summary>
	private int GetPrice (string solutionId) {
		for(int i=0;i<solutionSteps.Count;i++) {
			if(solutionId == solutionSteps[i].id) {
				return solutionSteps[i].price;
			}
		}
		
		// Shouldn't happen
		Debug.Log("Popup: SolutionSteps, Couldn't find solution type price");
		return 0;
	}

	/// <summary>
	/// Debits the bulbs and records the purchase before drawing. The broadcast lets every listener,
	/// this popup included, refresh its inventory display.
	/// </summary>
	private void BuySolution (int type, int cost) {
		GameServiceManager.Instance.UpdateAchievementProgress(solutionAchievement,true);

		Unibiller.DebitBalance("solutions",cost);

		GameManager.Instance.PurchaseCurrentSolution(type);

		Messenger.Broadcast<UIState>("UI Event",UIState.RefreshSolutionInventory);

		DrawSolution(type);

		popup.PopOut();
	}

	void DrawSolution (int type) {
		int steps = SolutionManager.Instance.GetCurrentLevelsNumberOfSteps();
		if(type == 1) {
			SolutionManager.Instance.DrawSolutionCheck(1,false);
		}else if(type == 2) {
			// HalfWay draws half the steps, rounded up, so a five-step level draws 3.
			SolutionManager.Instance.DrawSolutionCheck(Mathf.CeilToInt(steps*0.5f),false);
		}else if(type == 3) {
			SolutionManager.Instance.DrawSolutionCheck(steps,false);
		}else if(type == 0) {
			// The medal solution passes 0 steps with the flag set to true instead of a step count.
			SolutionManager.Instance.DrawSolutionCheck(0,true);
		}

		popup.PopOut();
	}

	void SetupStep (
		ref List<GameObject> buyButtons,
		ref List<GameObject> showButtons,
		ref List<UILabel> priceLabels,
		int price,
		bool owned
	) {
		for(int i=0;i<buyButtons.Count;i++) {
			buyButtons[i].SetActive(!owned);
		}

		for(int i=0;i<showButtons.Count;i++) {
			showButtons[i].SetActive(owned);
		}

		for(int i=0;i<priceLabels.Count;i++) {
			priceLabels[i].text = ""+price;
		}
	}

	void UpdateSolutionAmount () {
		int amount = (int)Unibiller.GetCurrencyBalance("solutions");
		// An empty balance shows "+" rather than "0".
		string amountText = "+";
		if(amount > 0) {
			amountText = ""+amount;
		}

		for(int i=0;i<solutionInventory.Count;i++) {
			solutionInventory[i].text = amountText;
		}
	}

	void OnUIEvent (UIState purchaseState) {
		if(this == null) return;
		
		if(purchaseState == UIState.RefreshSolutionInventory || purchaseState == UIState.RefreshSolutionButton) {
			UpdateSolutionAmount();
		}
	}

	[System.Serializable]
	public class SolutionStep {
		public string id;
		public int price;
		public List<GameObject> buyButtons;
		public List<GameObject> showButtons;
		public List<UILabel> priceLabels;
	}
}
