/*
 * Runs an in-level shop where the player buys goods from a stock list or sells what they carry,
 * drawn with immediate-mode GUI while the pause menu's shop flag is set. The shop opens through a
 * trigger collider, or through an action-button or touch raycast onto a proximity object that a
 * repeating distance check shows and hides. Choosing Buy or Sell fills three lists: seller (shop
 * stock), player (carried items) and buyer (a zero-count basket mirroring the offered entries).
 * Clicks move single units between an offer list and the basket. Purchase then applies the basket
 * to the player, adjusts money and rebuilds the stock array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Level/Shop")]
public class Shop : MonoBehaviour {
	/// <summary>
	/// Designer-set stock. RecreateArrays overwrites price, points, name and texture from player
	/// data on each visit, and Purchase replaces the array with the remaining stock.
	/// </summary>
	public Goods[] goods=new Goods[1];
	/// <summary>
	/// Price multiplier used only on the sell page; with 0.7, an item priced 100 sells for 70.
	/// </summary>
	public float comission=0.7f;
	public GameObject touchObject;
	/// <summary>
	/// Seconds between CheckLOD calls.
	/// </summary>
	public float updateInterval=1.0f;
	/// <summary>
	/// CheckLOD shows touchObject only when the camera is closer than this.
	/// </summary>
	public float activeDistance=4;
	/// <summary>
	/// Maximum raycast length when opening by action button or touch.
	/// </summary>
	public float touchDistance=6;

	/// <summary>
	/// Shop stock for the current session, built from goods by RecreateArrays.
	/// </summary>
	List<Goods> seller=new List<Goods>();
	/// <summary>
	/// Carried items offered on the sell page.
	/// </summary>
	List<Goods> player=new List<Goods>();
	/// <summary>
	/// Basket: one entry per offered entry, starting at amount 0, with the same type and index.
	/// </summary>
	List<Goods> buyer=new List<Goods>();

	private ShopPage currentPage;
	private int typeToolbarInt=0;
	private string[] typeToolbarStrings=new string[]{"Weapon","Ammo","Other"};
	private Vector2 scrollPosition;
	private Vector2 scrollPosition2;
	/// <summary>
	/// Unit price per basket entry, kept parallel to buyer; RecreateArrays sizes it and BuyGoods
	/// fills it while drawing.
	/// </summary>
	private int[] prices;
	/// <summary>
	/// Basket total, recomputed on every BuyGoods draw; the next frame's affordability check and
	/// Purchase both read it.
	/// </summary>
	private int amount;
	/// <summary>
	/// True for one second while an error text replaces the status line.
	/// </summary>
	private bool notEnough;
	private string notEnoughText;

	/// <summary>
	/// Label of the last item moved, shown in the status line.
	/// </summary>
	private string goodsName=string.Empty;
	private CarringTheBags bagsScript;
	/// <summary>
	/// Weapon index of the bags taken when the shop opens; Purchase skips it when picking a
	/// replacement weapon.
	/// </summary>
	private int bagsWeaponIndex=-1;
	private GUIStyle labelGuiStyle;
	/// <summary>
	/// Label text colour before any marking, restored for entries at full price.
	/// </summary>
	private Color origTextColor;
	
	public virtual void OnEnable () {
		// The proximity check runs only when there is a touch object. The random first delay
		// spreads the checks of several shops over different frames.
		if (touchObject!=null) {
			touchObject.SetActive(false);
			float delay=Random.Range(0.0f,updateInterval);
			InvokeRepeating("CheckLOD",delay,updateInterval);
		}		
		// The label style is cached so BuyGoods can recolour the labels of partly used items.
		if (LevelStatus.gameStatus.mainMenu.guiSkin!=null) {
			labelGuiStyle=LevelStatus.gameStatus.mainMenu.guiSkin.GetStyle(LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
			origTextColor=labelGuiStyle.normal.textColor;
		}
	}
	
	public virtual void OnTriggerEnter (Collider col) {
		// Only colliders with a Player component open the shop, and not while the pause menu hides
		// the GUI.
		if (LevelStatus.pauseMenu.hideGUI || col.GetComponent<Player>()==null) return;
		ShowShop(true);
	}

	public virtual void Update () {
		// From a buy or sell page, ShowShop first returns to the start page, so leaving the shop
		// takes a second Cancel press.
		if (LevelStatus.pauseMenu.showShop && Input.GetButtonDown("Cancel")) {
			ShowShop(false);
		}
		
		// Action and touch opening need a visible touchObject. CheckLOD enables it only near the
		// camera and while the shop is hidden.
		if (touchObject==null || !touchObject.activeSelf) return;
		Ray ray=new Ray();
		RaycastHit hit=new RaycastHit();
		
		if (Input.touchCount==0) {
			// Without touches, the ray runs from the player toward the touch object and opens the
			// shop only if the first hit within touchDistance is that object, so anything in
			// between blocks it.
			if (Input.GetButtonDown("Action") || LevelStatus.player.action) {
				ray=new Ray(LevelStatus.player.playerTransform.position,touchObject.transform.position-LevelStatus.player.playerTransform.position);
				if (Physics.Raycast(ray,out hit,touchDistance) && hit.transform==touchObject.transform) {
					ShowShop(true);
				}
			}
		} else {
			// Each touch that began this frame casts a ray from the main camera through the touch
			// point.
			for (int i=0;i<Input.touchCount;i++) {
				Touch touch=Input.GetTouch(i);
				if (touch.phase==TouchPhase.Began) {
					ray=Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
					if (Physics.Raycast(ray,out hit,touchDistance) && hit.collider==touchObject.GetComponent<Collider>()) {
						ShowShop(true);
					}
				}
			}
		}
	}
	
	public virtual void OnGUI () {	
		// Nothing is drawn while time is stopped or the shop flag is off.
		if (Time.timeScale==0 || !LevelStatus.pauseMenu.showShop) return;

		// currentPage selects the page drawn; any unknown value falls back to Start.
		switch (currentPage) {
			case ShopPage.Start:
				StartPage();
				break;
			case ShopPage.Buy:
				BuyGoods(seller);
				break;
			case ShopPage.Sell:
				BuyGoods(player);
				break;
			default:
				currentPage=ShopPage.Start;
				break;
		}
	}
	
	public virtual void StartPage () {
		// The start page is three quarters of the menu width and half its height.
		BeginPage(LevelStatus.gameStatus.mainMenu.menuWidth*0.75f,LevelStatus.gameStatus.mainMenu.menuHeight*0.5f);
		
		GUILayout.FlexibleSpace();
		GUILayout.Label("Money: "+GameStatus.levelScore);
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		// RecreateArrays builds lists according to currentPage, so the page must be set before the
		// call.
		if (GUILayout.Button("Buy Goods")) {
			currentPage=ShopPage.Buy;
			RecreateArrays();
		}
		GUILayout.FlexibleSpace();
		
		if (GUILayout.Button("Sell Goods")) {
			currentPage=ShopPage.Sell;
			RecreateArrays();
		}
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		
		EndPage();
	}
	
	public virtual void BeginPage (float width,float height) {
		string title=string.Empty;
		// With the window style the title goes in the window frame; otherwise a Box draws it
		// below.
		if (LevelStatus.gameStatus.mainMenu.backGuiStyle=="window") {
			title=(currentPage==ShopPage.Buy?"Buy Goods":(currentPage==ShopPage.Sell?"Sell Goods":"Select Action"));
		}

		if (LevelStatus.gameStatus.mainMenu.guiSkin!=null) GUI.skin=LevelStatus.gameStatus.mainMenu.guiSkin;
		GUI.color=LevelStatus.gameStatus.mainMenu.guiColor;
		// With this scaling, all coordinates below are in unscaled units, which is why screen
		// sizes are divided by guiMult.
		GUI.matrix=Matrix4x4.TRS (Vector3.zero,Quaternion.identity,new Vector3(GameStatus.guiMult,GameStatus.guiMult,1)); // scale gui elements	
		
		// On tablets the area is centred whatever its size.
		if (GameStatus.isTablet) {
			GUILayout.BeginArea(new Rect(Screen.width/(2*GameStatus.guiMult)-width*0.5f,Screen.height/(2*GameStatus.guiMult)-height*0.5f,width,height),title,LevelStatus.gameStatus.mainMenu.backGuiStyle);
		} else {
			// Otherwise the area is centred only if it fits with padding. Example with guiMult 1,
			// padding 20 and screen height 600: height 500 fits and y = 300-250 = 50. Height 590
			// does not fit, so it is cut to 580 and placed at y = 20.
			bool fits=Screen.height/GameStatus.guiMult>height+GUI.skin.window.padding.top*2;
			if (Screen.height/GameStatus.guiMult<height+GUI.skin.window.padding.top) height=Screen.height/GameStatus.guiMult-GUI.skin.window.padding.top;
			
			GUILayout.BeginArea(new Rect(Screen.width/(2*GameStatus.guiMult)-width*0.5f,(fits?Screen.height/(2*GameStatus.guiMult)-height*0.5f:GUI.skin.window.padding.top),width,height),title,LevelStatus.gameStatus.mainMenu.backGuiStyle);
		}
		if (LevelStatus.gameStatus.mainMenu.backGuiStyle!="window") {
			GUILayout.Box((currentPage==ShopPage.Buy?"Buy Goods":(currentPage==ShopPage.Sell?"Sell Goods":"Select Action")));
		} else {
			// Leaves room below the window title bar.
			GUILayout.Space(GUI.skin.window.padding.top);
		}
	}
	
	/// <summary>
	/// Draws the buy page (arr is seller) or the sell page (arr is player). The top row shows
	/// offered items for the chosen tab and the bottom row shows the basket. A click moves one unit
	/// between the two rows.
	/// </summary>
	public virtual void BuyGoods (List<Goods> arr) {
		BeginPage(LevelStatus.gameStatus.shopGuiStyles.shopWidth,LevelStatus.gameStatus.shopGuiStyles.shopHeight);
		
		typeToolbarInt=GUILayout.Toolbar(typeToolbarInt,typeToolbarStrings);
		int i;
		int j;
		bool valid;
		bool empty=true;
		int price;
		float buttonWidth;
		int carriedCount=0;
		bool limit;
		// Full price when buying, comission when selling.
		float comiss=(currentPage!=ShopPage.Buy?comission:1);
		scrollPosition=GUILayout.BeginScrollView(scrollPosition);
		GUILayout.BeginHorizontal();
		// carriedCount is what the player would hold after the basket: owned weapons plus basket
		// weapons on tab 0, and inventory food plus basket food on tab 2. The ammo tab leaves it
		// 0.
		if (currentPage==ShopPage.Buy) {
			if (typeToolbarInt==0) {
				carriedCount=LevelStatus.player.GetWeaponsCount();
				for (i=0;i<buyer.Count;i++) {
					if (buyer[i].goodsType==PickupType.Weapon) carriedCount+=buyer[i].amount;
				}
			} else if (typeToolbarInt==2) {
				carriedCount=0;
				for (i=0;i<LevelStatus.player.inventory.Length;i++) {
					if (LevelStatus.player.inventory[i].inventoryType==PickupType.Food) carriedCount+=LevelStatus.player.inventory[i].amount;
				}
				for (i=0;i<buyer.Count;i++) {
					if (buyer[i].goodsType==PickupType.Food) carriedCount+=buyer[i].amount;
				}
			}
		}
		for (i=0;i<arr.Count;i++) {
			// Tab 0 lists only weapon entries whose index FindPrimary maps to itself, tab 1 lists
			// ammo, and tab 2 lists every other type.
			valid=(typeToolbarInt==0 ? (arr[i].goodsType==PickupType.Weapon && arr[i].index==LevelStatus.player.FindPrimary(arr[i].index)) : (typeToolbarInt==1 ? arr[i].goodsType==PickupType.Ammo : (arr[i].goodsType!=PickupType.Weapon && arr[i].goodsType!=PickupType.Ammo)));
			if (valid && arr[i].amount>0) {
				empty=false;
				// On the sell page armor is priced by its remaining fraction. Price 100, armor 50
				// of 100 and comission 0.7 give 100*0.5*0.7 = 35.
				price=(currentPage==ShopPage.Sell && arr[i].goodsType==PickupType.Armor ? Mathf.RoundToInt(arr[i].price*(arr[i].points/arr[i].maxPoints)*comiss) : Mathf.RoundToInt(arr[i].price*comiss));
				// The label style object is shared, so the colour is set before each item: full
				// price uses the original colour and a reduced price uses the marked colour.
				if (labelGuiStyle!=null) labelGuiStyle.normal.textColor=(price==Mathf.RoundToInt(arr[i].price*comiss) ? origTextColor : LevelStatus.gameStatus.shopGuiStyles.markedLabelColor);
				buttonWidth=(typeToolbarInt!=0 ? LevelStatus.gameStatus.shopGuiStyles.buttonWidth : LevelStatus.gameStatus.shopGuiStyles.buttonWidth*2); // horizontal scrollbar width fix
				GUILayout.BeginVertical(LevelStatus.gameStatus.shopGuiStyles.areaGuiStyle,GUILayout.Width(buttonWidth+GUI.skin.button.margin.left+GUI.skin.button.margin.right));
				if (GUILayout.Button(arr[i].texture,LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle,GUILayout.Width(buttonWidth),GUILayout.Height(LevelStatus.gameStatus.shopGuiStyles.buttonHeight))) {
					// A buy must keep the basket total plus this price within the money; selling
					// is never refused for money.
					if (GameStatus.levelScore-(amount+price)>=0 || currentPage==ShopPage.Sell) {
						// The click changes only the basket entry with the same type and index.
						for (j=0;j<buyer.Count;j++) {
							if (buyer[j].goodsType==arr[i].goodsType) {
								limit=false;
								// The food cap counts inventory and basket food together.
								if (currentPage==ShopPage.Buy && buyer[j].goodsType==PickupType.Food) {
									limit=(carriedCount>=LevelStatus.player.maxCarriedFood);
								}
								if (buyer[j].index==arr[i].index) {
									if (currentPage==ShopPage.Buy) {
										if (buyer[j].goodsType==PickupType.Weapon) {
											// Weapons: at most one in the basket, none the player
											// already owns, and the total stays below
											// maxCarriedWeapons.
											limit=(buyer[j].amount>=1 || LevelStatus.player.weapons[arr[i].index].hasWeapon || carriedCount>=LevelStatus.player.maxCarriedWeapons);
										} else if (buyer[j].goodsType==PickupType.Ammo) {
											// Ammo: basket count plus current clips must stay
											// below weaponMaxClips.
											limit=(buyer[j].amount+LevelStatus.player.weapons[arr[i].index].weapon.clips>=LevelStatus.player.weapons[arr[i].index].weaponMaxClips);
										} else if (buyer[j].goodsType==PickupType.HealthBag) {
											limit=(buyer[j].amount+LevelStatus.player.inventory[arr[i].index].amount>=LevelStatus.player.maxCarriedHealthBags);
										} else if (buyer[j].goodsType==PickupType.Armor) {
											limit=(buyer[j].amount>=1 || LevelStatus.player.playerHealth.hasArmor);
										}
									}
									if (!limit) {
										buyer[j].amount+=1;
										arr[i].amount-=1;
										// A reduced price adds the percentage left, e.g. armor at
										// 50 of 100 shows "Armor 50%".
										goodsName=(price==Mathf.RoundToInt(arr[i].price*comiss) ? arr[i].name : arr[i].name+" "+Mathf.RoundToInt(arr[i].points/arr[i].maxPoints*100)+"%");
									} else {
										// NotEnough ignores new messages while one is showing.
										StartCoroutine(NotEnough("Can't carry more!"));
									}
								} 
							}
						}
					} else {
						StartCoroutine(NotEnough("Not enough money!"));
					}
				}
				GUILayout.BeginHorizontal();
				GUILayout.Label(price.ToString(),LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.FlexibleSpace();
				GUILayout.Label(arr[i].amount.ToString(),LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
			}
		}
		if (empty) {
			GUILayout.FlexibleSpace();
			GUILayout.Label("Empty",LevelStatus.gameStatus.shopGuiStyles.emptySellGuiStyle);
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
		
		GUILayout.FlexibleSpace();

		empty=true;
		scrollPosition2=GUILayout.BeginScrollView(scrollPosition2);
		GUILayout.BeginHorizontal();
		for (i=0;i<buyer.Count;i++) {
			// The basket row uses the same tab filter but without the FindPrimary check.
			valid=(typeToolbarInt==0 ? buyer[i].goodsType==PickupType.Weapon : (typeToolbarInt==1 ? buyer[i].goodsType==PickupType.Ammo : (buyer[i].goodsType!=PickupType.Weapon && buyer[i].goodsType!=PickupType.Ammo)));
			if (valid && buyer[i].amount>0) {
				empty=false;
				// An entry gains units only through a click earlier in this same draw, on its own
				// tab, so its price is written before the total below counts it.
				prices[i]=(currentPage==ShopPage.Sell && buyer[i].goodsType==PickupType.Armor ? Mathf.RoundToInt(buyer[i].price*(buyer[i].points/buyer[i].maxPoints)*comiss) : Mathf.RoundToInt(buyer[i].price*comiss));
				if (labelGuiStyle!=null) labelGuiStyle.normal.textColor=(prices[i]==Mathf.RoundToInt(buyer[i].price*comiss) ? origTextColor : LevelStatus.gameStatus.shopGuiStyles.markedLabelColor);
				buttonWidth=(typeToolbarInt!=0 ? LevelStatus.gameStatus.shopGuiStyles.buttonWidth : LevelStatus.gameStatus.shopGuiStyles.buttonWidth*2); // horizontal scrollbar width fix
				GUILayout.BeginVertical(LevelStatus.gameStatus.shopGuiStyles.areaGuiStyle,GUILayout.Width(buttonWidth+GUI.skin.button.margin.left+GUI.skin.button.margin.right));
				if (GUILayout.Button(buyer[i].texture,LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle,GUILayout.Width(buttonWidth),GUILayout.Height(LevelStatus.gameStatus.shopGuiStyles.buttonHeight))) {
					// A returned unit goes back to the offer entry with the same type and index.
					for (j=0;j<arr.Count;j++) {
						if (arr[j].goodsType==buyer[i].goodsType && arr[j].index==buyer[i].index) {
							arr[j].amount+=1;
							buyer[i].amount-=1;
							goodsName=(prices[i]==Mathf.RoundToInt(buyer[i].price*comiss) ? buyer[i].name : buyer[i].name+" "+Mathf.RoundToInt(buyer[i].points/buyer[i].maxPoints*100)+"%");
						}
					}
				}
				GUILayout.BeginHorizontal();
				GUILayout.Label(prices[i].ToString(),LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.FlexibleSpace();
				GUILayout.Label(buyer[i].amount.ToString(),LevelStatus.gameStatus.shopGuiStyles.labelGuiStyle);
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
			}
		}
		
		// Basket total, e.g. two ammo at 15 and one weapon at 200 give 230.
		amount=0;
		for (i=0;i<buyer.Count;i++) {
			if (buyer[i].amount>0) amount+=prices[i]*buyer[i].amount;
		}
		
		if (empty) {
			GUILayout.FlexibleSpace();
			GUILayout.Label("Empty",LevelStatus.gameStatus.shopGuiStyles.emptySellGuiStyle);
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
		
		GUILayout.BeginHorizontal();
		if (!notEnough) {
			GUILayout.Label("Amount: "+amount);
			GUILayout.FlexibleSpace();
			GUILayout.Label(goodsName,LevelStatus.gameStatus.shopGuiStyles.buttonGuiStyle);	
			GUILayout.FlexibleSpace();
			// Money after the deal: minus the total when buying, plus it when selling.
			GUILayout.Label("Money left: "+(currentPage==ShopPage.Buy?GameStatus.levelScore-amount:GameStatus.levelScore+amount));
		} else {
			GUILayout.FlexibleSpace();
			GUILayout.Label(notEnoughText);
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();
		
		EndPage();
	}
	
	public virtual void EndPage () {
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// The Buy/Sell button appears only on item pages with a basket, and it acts only when the
		// total is nonzero.
		if (currentPage!=ShopPage.Start && buyer.Count>0) {
			if (GUILayout.Button(currentPage==ShopPage.Buy?"Buy":"Sell") && amount!=0) {
				Purchase();
			}
			GUILayout.FlexibleSpace();
		}
		// Cancel on an item page returns to the start page through ShowShop; Exit on the start
		// page closes the shop.
		if (GUILayout.Button(currentPage!=ShopPage.Start?"Cancel":"Exit")) {
			ShowShop(false);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
				
		// Closes the area opened by BeginPage, so each page must call both.
		GUILayout.EndArea();
	}
	
	public virtual void ShowShop (bool start) {
		bool showBags=true;
		// From an item page this discards the lists and the basket and returns to the start page
		// without closing; the pause flags stay as they are.
		if (currentPage!=ShopPage.Start) {
			seller.Clear();
			buyer.Clear();
			player.Clear();
			goodsName=string.Empty;
			currentPage=ShopPage.Start;
		} else {
			// This branch runs when opening: it records the bags weapon index. When closing, the
			// pause menu gets a Skip message instead.
			if (start==showBags) {
				bagsScript=LevelStatus.player.GetComponent<CarringTheBags>();
				if (bagsScript!=null) {
					bagsWeaponIndex=bagsScript.bagsWeaponIndex;
				}
			} else {
				LevelStatus.pauseMenu.SendMessage("Skip",SendMessageOptions.DontRequireReceiver);
			}
		
			// The cursor is unlocked while the shop is open and locked again on close.
			Screen.lockCursor=!start;
			LevelStatus.pauseMenu.showShop=start;
			LevelStatus.pauseMenu.HideGUI(start);
		}
	}
	
	/// <summary>
	/// Called when an item page is entered. Each stock entry is refreshed from player data by type:
	/// weapons and ammo by weapon index, armor and life from health, and every other type from the
	/// inventory slot at its index.
	/// </summary>
	public virtual void RecreateArrays () {
		int i;
		
		for (i=0;i<goods.Length;i++) {
			goods[i].price=(goods[i].goodsType==PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponPrice : 
				(goods[i].goodsType==PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoPrice : 
				(goods[i].goodsType==PickupType.Armor ? LevelStatus.player.playerHealth.armorPrice : 
				(goods[i].goodsType==PickupType.Life ? LevelStatus.player.playerHealth.lifePrice : 
				LevelStatus.player.inventory[goods[i].index].price
				))));
			// maxPoints is 1 for weapons, ammo and life. Stock starts at full points, so buy
			// prices are never reduced.
			goods[i].maxPoints=(goods[i].goodsType==PickupType.Weapon || goods[i].goodsType==PickupType.Ammo || goods[i].goodsType==PickupType.Life ? 1 :
				(goods[i].goodsType==PickupType.Armor ? LevelStatus.player.playerHealth.maxArmor :
				LevelStatus.player.inventory[goods[i].index].maxPoints
				));
			goods[i].points=(int)goods[i].maxPoints;
			goods[i].name=(goods[i].goodsType==PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponName : 
				(goods[i].goodsType==PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoName : 
				(goods[i].goodsType==PickupType.Armor ? "Armor" : 
				(goods[i].goodsType==PickupType.Life ? "Life" : 
				LevelStatus.player.inventory[goods[i].index].inventoryName
				))));
			goods[i].texture=(goods[i].goodsType==PickupType.Weapon ? LevelStatus.player.weapons[goods[i].index].weaponTexture : 
				(goods[i].goodsType==PickupType.Ammo ? LevelStatus.player.weapons[goods[i].index].ammoTexture : 
				(goods[i].goodsType==PickupType.Armor ? LevelStatus.player.playerHealth.armorTexture : 
				(goods[i].goodsType==PickupType.Life ? LevelStatus.player.playerHealth.lifeTexture : 
				LevelStatus.player.inventory[goods[i].index].inventoryTexture
				))));
			// Only stocked entries enter seller. On the buy page each gets an empty basket twin,
			// so seller and buyer line up index by index.
			if (goods[i].amount>0) {
				seller.Add(new Goods(goods[i].goodsType,goods[i].index,goods[i].amount,goods[i].price,goods[i].points,goods[i].maxPoints,goods[i].name,goods[i].texture));
				if (currentPage==ShopPage.Buy) buyer.Add(new Goods(goods[i].goodsType,goods[i].index,0,goods[i].price,goods[i].points,goods[i].maxPoints,goods[i].name,goods[i].texture));
			}
		}
		// On the sell page the player list holds each owned weapon as one unit, the clips per
		// weapon, inventory items, worn armor and spare lives.
		if (currentPage==ShopPage.Sell) {
			for (i=0;i<LevelStatus.player.weapons.Length;i++) {
				if (LevelStatus.player.weapons[i].hasWeapon) player.Add(new Goods(PickupType.Weapon,i,1,LevelStatus.player.weapons[i].weaponPrice,1,1,LevelStatus.player.weapons[i].weaponName,LevelStatus.player.weapons[i].weaponTexture));
				if (LevelStatus.player.weapons[i].weapon!=null && LevelStatus.player.weapons[i].weapon.clips>0) player.Add(new Goods(PickupType.Ammo,i,LevelStatus.player.weapons[i].weapon.clips,LevelStatus.player.weapons[i].ammoPrice,1,1,LevelStatus.player.weapons[i].ammoName,LevelStatus.player.weapons[i].ammoTexture));
			}
			for (i=0;i<LevelStatus.player.inventory.Length;i++) {
				int amnt=LevelStatus.player.inventory[i].amount;
				// A partly used item is held back: three items whose points are below the maximum
				// offer two.
				if (LevelStatus.player.inventory[i].points<LevelStatus.player.inventory[i].maxPoints) amnt-=1;
				if (amnt>0) player.Add(new Goods(LevelStatus.player.inventory[i].inventoryType,i,amnt,LevelStatus.player.inventory[i].price,LevelStatus.player.inventory[i].points,LevelStatus.player.inventory[i].maxPoints,LevelStatus.player.inventory[i].inventoryName,LevelStatus.player.inventory[i].inventoryTexture));
			}
			if (LevelStatus.player.playerHealth.hasArmor) player.Add(new Goods(PickupType.Armor,0,1,LevelStatus.player.playerHealth.armorPrice,(int)LevelStatus.player.playerHealth.armor,LevelStatus.player.playerHealth.maxArmor,"Armor",LevelStatus.player.playerHealth.armorTexture));
			// The last life cannot be sold: three lives offer two.
			if (LevelStatus.player.playerHealth.lives>1) player.Add(new Goods(PickupType.Life,0,LevelStatus.player.playerHealth.lives-1,LevelStatus.player.playerHealth.lifePrice,1,1,"Life",LevelStatus.player.playerHealth.lifeTexture));
			for (i=0;i<player.Count;i++) {
				if (player[i].amount>0) buyer.Add(new Goods(player[i].goodsType,player[i].index,0,player[i].price,player[i].points,player[i].maxPoints,player[i].name,player[i].texture));
			}
		}
		// Sizes prices to match the basket for BuyGoods.
		prices=new int[buyer.Count];
	}
	
	/// <summary>
	/// Applies each basket entry with units to the player; the current page sets the direction.
	/// </summary>
	public virtual void Purchase () {
		int i;
		for (i=0;i<buyer.Count;i++) {
			if (buyer[i].amount>0) {
				if (buyer[i].goodsType==PickupType.Weapon) {
					if (currentPage==ShopPage.Buy) {
						// The last argument is true only if the bought index is already the
						// current weapon.
						LevelStatus.player.ActivateWeapon(buyer[i].index,true,(LevelStatus.player.currentWeapon==buyer[i].index ? true : false));
					} else {
						LevelStatus.player.ActivateWeapon(buyer[i].index,false,false);
					}
				} else if (buyer[i].goodsType==PickupType.Ammo) {
					if (currentPage==ShopPage.Buy) {
						LevelStatus.player.weapons[buyer[i].index].weapon.clips+=buyer[i].amount;
					} else {
						LevelStatus.player.weapons[buyer[i].index].weapon.clips-=buyer[i].amount;
					}
				} else if (buyer[i].goodsType==PickupType.Armor) {
					// Buying sets hasArmor and selling clears it; both paths reset armor to
					// maxArmor.
					LevelStatus.player.playerHealth.hasArmor=(currentPage==ShopPage.Buy);
					if (LevelStatus.player.playerHealth.armorObject!=null) LevelStatus.player.playerHealth.armorObject.SetActive(currentPage==ShopPage.Buy);
					LevelStatus.player.playerHealth.armor=LevelStatus.player.playerHealth.maxArmor;
				} else if (buyer[i].goodsType==PickupType.Life) {
					if (currentPage==ShopPage.Buy) {
						LevelStatus.player.playerHealth.lives+=buyer[i].amount;
					} else {
						LevelStatus.player.playerHealth.lives-=buyer[i].amount;
					}
				} else {
					if (currentPage==ShopPage.Buy) {
						LevelStatus.player.inventory[buyer[i].index].amount+=buyer[i].amount;
						// Bought keys set their flag; sold keys clear it only once the slot count
						// reaches zero.
						if (buyer[i].goodsType==PickupType.FirstKey) LevelStatus.player.hasFirstKey=true;
						else if (buyer[i].goodsType==PickupType.SecondKey) LevelStatus.player.hasSecondKey=true;
						else if (buyer[i].goodsType==PickupType.ThirdKey) LevelStatus.player.hasThirdKey=true;
					} else {
						LevelStatus.player.inventory[buyer[i].index].amount-=buyer[i].amount;
						if (LevelStatus.player.inventory[buyer[i].index].amount<=0) {
							if (buyer[i].goodsType==PickupType.FirstKey) LevelStatus.player.hasFirstKey=false;
							else if (buyer[i].goodsType==PickupType.SecondKey) LevelStatus.player.hasSecondKey=false;
							else if (buyer[i].goodsType==PickupType.ThirdKey) LevelStatus.player.hasThirdKey=false;
						}
					}
					LevelStatus.player.SelectNextInventory();
				}
			}
		}

		// Switched bags are removed once their inventory slot is empty.
		if (bagsScript!=null && bagsScript.switched && LevelStatus.player.inventory[bagsScript.bagsInventoryIndex].amount<=0) bagsScript.RemoveBags();
		
		// If the current weapon is no longer usable, the last owned weapon that is not the bags
		// weapon becomes current. Example: with weapons 0, 2 and 3 owned and 3 being the bags, it
		// becomes 2. It then goes through FindPrimary and is broadcast.
		if (!LevelStatus.player.weapons[LevelStatus.player.currentWeapon].hasWeapon || LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon==null) {
			for (i=0;i<LevelStatus.player.weapons.Length;i++) {
				if (LevelStatus.player.weapons[i].hasWeapon && LevelStatus.player.weapons[i].weapon!=null) {
					if (i!=bagsWeaponIndex) LevelStatus.player.currentWeapon=i;
				}
			}
			LevelStatus.player.currentWeapon=LevelStatus.player.FindPrimary(LevelStatus.player.currentWeapon);
			LevelStatus.player.BroadcastMessage("SelectCurrentWeapon",LevelStatus.player.currentWeapon);
		}
		
		// Money changes by the total computed during the last draw.
		GameStatus.levelScore=(currentPage==ShopPage.Buy?GameStatus.levelScore-amount:GameStatus.levelScore+amount);	
		
		if (GetComponent<AudioSource>()!=null && LevelStatus.gameStatus.shopGuiStyles.purchaseSound!=null) {
			GetComponent<AudioSource>().PlayOneShot(LevelStatus.gameStatus.shopGuiStyles.purchaseSound,GetComponent<AudioSource>().volume);
		}
		
		// After a sale the sold units join the shop stock, added to a matching type and index
		// entry or as a new entry, so the shop can resell them.
		if (currentPage==ShopPage.Sell) {
			for (i=0;i<buyer.Count;i++) {
				if (buyer[i].amount>0) {
					bool exists=false;
					for (int j=0;j<seller.Count;j++) {
						if (seller[j].goodsType==buyer[i].goodsType && seller[j].index==buyer[i].index) {
							seller[j].amount+=buyer[i].amount;
							exists=true;
						}
					}
					if (!exists) seller.Add(new Goods(buyer[i].goodsType,buyer[i].index,buyer[i].amount,buyer[i].price,buyer[i].points,buyer[i].maxPoints,buyer[i].name,buyer[i].texture));
				}
			}
		}
		
		// Stock entries found empty here are removed before the stock is copied back.
		for (i=0;i<seller.Count;i++) {
			if (seller[i].amount<=0) seller.RemoveAt(i);
		}
		
		// goods is rebuilt from seller as new objects, so the next visit starts from the remaining
		// stock.
		goods=new Goods[seller.Count];
		for (i=0;i<goods.Length;i++) {
			goods[i]=new Goods(seller[i].goodsType,seller[i].index,seller[i].amount,seller[i].price,seller[i].points,seller[i].maxPoints,seller[i].name,seller[i].texture);
		}
		
		// From an item page this clears the lists and returns to the start page.
		ShowShop(false);
	}
	
	public virtual IEnumerator NotEnough (string text) {
		// A call made while a message is showing ends at once, so one message shows at a time for
		// one second.
		if (notEnough) yield break;
		notEnough=true;
		goodsName=string.Empty;
		notEnoughText=text;
		yield return new WaitForSeconds(1);
		notEnough=false;
	}
	
	public virtual void CheckLOD () {
		// Distance to the current camera; the object stays hidden while the shop is open.
		float distance=Vector3.Distance(touchObject.transform.position,LevelStatus.currCamera.position);
		touchObject.SetActive(!LevelStatus.pauseMenu.showShop && distance<activeDistance);
	}
	
	public virtual void OnDisable () {
		if (touchObject!=null) touchObject.SetActive(false);
		// Setting the page to Start first makes this single ShowShop call close the shop rather
		// than only returning to the start page.
		if (LevelStatus.pauseMenu.showShop) {
			currentPage=ShopPage.Start;
			ShowShop(false);
		}
		// Stops the repeating CheckLOD started in OnEnable.
		CancelInvoke();
	}
}
