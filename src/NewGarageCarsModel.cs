/*
 * Runs the garage car carousel. Init, given the view, fills five slots with the first five cars of
 * ShopManager's list, then on the next frame spawns and shows the saved active car. ChangeIndexes
 * rotates which shop car each slot shows and sends the names to the view. Button handlers buy,
 * select or preview cars through Progress.game, in-app purchases and the test drive scene. A
 * successful purchase ends in BoughtPremiumItem, which marks the car bought and active and redraws
 * the slots. The static actions are shared with other code, and the subscriptions are held only
 * while this component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorvizo.DebugModule;
using Lorvizo.InAppPurchases;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class NewGarageCarsModel : MonoBehaviour
{
    /// <summary>
    /// Raised with the new open state of a description and the shop index of its car, or with
    /// (false, -1) when everything is cleared. It starts as an empty lambda, so invoking it with no
    /// subscribers does nothing.
    /// </summary>
    public static System.Action<bool, int> OnSelectDeselectCarPreview = (a, b) => { };
   
    NewGarageCarsView _view;

    /// <summary>
    /// While this component is enabled, invoking this closes every description and shows the active
    /// car again.
    /// </summary>
    public static System.Action OnSomethingClick = () => { };
    CarController _car;

    PlayerController _player;
    PlayerShopSkiner _playerSkin;

    /// <summary>
    /// _indexes[slot] is the ShopManager.cars index shown in that slot. Init fills it with 0 to 4,
    /// and ChangeIndexes keeps each entry in 0 to _countOfTypes - 1.
    /// </summary>
    List<int> _indexes = new List<int>();

    /// <summary>
    /// _countOfTypes is how many cars the carousel cycles through, and _countOfItems is how many
    /// slots show at once. With both at 5, every car is on screen together and scrolling only
    /// reorders them.
    /// </summary>
    int _countOfTypes = 5;
    int _countOfItems = 5;

    /// <summary>
    /// The length to which Init pads cars and cars2d with null entries.
    /// </summary>
    int carsCount = 5;

    List<GameObject> cars = new List<GameObject>();
    List<CarController> cars2d = new List<CarController>();

    /// <summary>
    /// Paired with OnDisable, so the static events never reach this component while it is disabled.
    /// </summary>
    void OnEnable()
    {
        InterfaceControllersView.OnReset += OnReset;
        OnSomethingClick += ClearDescriptionsAndPreviews;
    }

    void OnReset()
    {
        ChangeIndexes(0);
    }

    public void OnRestore()
    {
        ChangeIndexes(0);
    }

    void OnDisable()
    {
        InterfaceControllersView.OnReset -= OnReset;
        OnSomethingClick -= ClearDescriptionsAndPreviews;
    }

    /// <summary>
    /// Shows the car's model and saves it as active in Progress.game. A zero-step ChangeIndexes
    /// then calls SetItem again for each slot while the new active car is in place.
    /// </summary>
    public void OnCarChoosen(string type)
    {
        _view.ShowCar(type);

        Progress.game.activeBobCar = type;
        ChangeIndexes(0);
    }

    /// <summary>
    /// Must run before anything calls ChangeIndexes, since it sets _view and fills _indexes. A
    /// second call would append five more entries to _indexes and more nulls to both lists.
    /// </summary>
    public void Init(NewGarageCarsView view)
    {
        _view = view;

        for (int i = 0; i < carsCount; i++)
        {
            cars.Add(null);
            cars2d.Add(null);
        }

        for (int i = 0; i < _countOfItems; i++)
        {
            _indexes.Add(i);
        }
        ChangeIndexes(0);

        // The first car is spawned one frame later, inside WaitForFirstCar.
        StartCoroutine(WaitForFirstCar());
    }

    /// <summary>
    /// Adds difference to each slot's index and wraps at the ends: with 5 types, 4 + 1 becomes 0
    /// and 0 - 1 becomes 4. Only the values -1 and _countOfTypes are wrapped, so difference must be
    /// -1, 0 or 1. A difference of 0 just re-sends the current names to the view.
    /// </summary>
    public void ChangeIndexes(int difference)
    {
        for (int i = 0; i < _countOfItems; i++)
        {
            _indexes[i] += difference;

            if (_indexes[i] == -1)
            {
                _indexes[i] = _countOfTypes - 1;
            }
            if (_indexes[i] == _countOfTypes)
            {
                _indexes[i] = 0;
            }
        }

        for (int i = 0; i < _countOfItems; i++)
        {
            // Slot i shows ShopManager.cars[_indexes[i]], so that list needs at least
            // _countOfTypes entries.
            _view.SetItem(i, ShopManager.instance.cars[_indexes[i]].name);
        }
    }

    /// <summary>
    /// Yields once, so the saved active car is spawned on the frame after Init. InitCar skips the
    /// spawn if the view already holds that car, and OnCarChoosen then shows it.
    /// </summary>
    IEnumerator WaitForFirstCar()
    {
        yield return 0f;
        InitCar(Progress.game.activeBobCar);
        OnCarChoosen(Progress.game.activeBobCar);
    }

    public void OnSelectCarButtonClick(string type)
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        
        OnCarChoosen(type);

    }

    /// <summary>
    /// Maps a car name to the number used for its prefab ("Car_" + number) and for the purchase and
    /// price branches. Any other name gives -1. GetCarLabelByNumber below is the inverse and
    /// returns an empty string for unknown numbers.
    /// </summary>
    public int GetCarNumber(string type)
    {
        switch (type)
        {
            case "Alligator":
                return 0;
            case "Anihilator":
                return 1;
            case "Bike":
                return 2;
            case "DarkFury":
                return 3;
            case "UltraRaptor":
                return 4;
            default:
                return -1;
        }
    }

    public string GetCarLabelByNumber(int index)
    {
        switch (index)
        {
            case 0:
                return "Alligator";
            case 1:
                return "Anihilator";
            case 2:
                return "Bike";
            case 3:
                return "DarkFury";
            case 4:
                return "UltraRaptor";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Spawns a car's prefab under the scene object named CarSpawnPoint as a frozen showroom model.
    /// It returns early if the view already holds this car, so each car is created once. An unknown
    /// name loads "Car_-1", finds nothing and only logs an error. The callback runs only after a
    /// successful spawn.
    /// </summary>
    public void InitCar(string type, UnityAction callback = null)
    {
        if (_view.ExistsCar(type))
        {
            return;
        }

        var carNumber = GetCarNumber(type);

        var carPrefab = Resources.Load("Car_" + carNumber);

        GameObject carObject;
        if (carPrefab != null)
        {
            carObject = Instantiate(carPrefab) as GameObject;
        }
        else
        {
            Debug.LogError("Cannot init car: \"Car_" + carNumber + "\"");
            return;
        }

        var carSpawnPoint = GameObject.Find("CarSpawnPoint").transform;
        // The local scale is saved before reparenting and written back afterwards. Setting
        // transform.parent keeps world scale, which would otherwise change the prefab's local
        // scale under the spawn point.
        var scale = carObject.transform.localScale;
        carObject.transform.parent = carSpawnPoint;
        carObject.transform.localPosition = new Vector2(0, 0);
        carObject.transform.rotation = carSpawnPoint.rotation;
        carObject.transform.localScale = scale;

        // Per-car display tweaks. Bike (2) is tilted -8 degrees and lowered 1.5 units. DarkFury
        // (3) and UltraRaptor (4) get fixed scales that replace the prefab's own.
        if (carNumber.Equals(2))
        {
            carObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -8));
            carObject.transform.localPosition = new Vector2(0, -1.5f);
        }

        if (carNumber.Equals(3))
        {
            carObject.transform.localScale = new Vector3(1.7f, 1.7f, 2f);
        }

        if (carNumber.Equals(4))
        {
            carObject.transform.localScale = new Vector3(1.5f, 1.5f, 2f) ;
        }

        _view.SetCar(type, carObject);
        _view.ShowCar(type);

        _car = _view.GetCurrentCar(type).GetComponent<CarController>();
        _car.GetComponentInChildren<Rigidbody2D>().isKinematic = true;

        // Every Rigidbody2D in the car, inactive ones included, is made kinematic so physics does
        // not move the showroom model.
        var bodys = _car.GetComponentsInChildren<Rigidbody2D>(true);
        foreach (var body in bodys)
        {

            body.isKinematic = true;
        }

        _car.Init(GetCarNumber(type));

        _car.Break(true);

        var shadow = _car.GetComponent<Shadow>();
        if (shadow != null)
        {
            shadow.enabled = false;
        }

        // The car needs a PlayerController child; its object is hidden in the showroom.
        _player = _car.GetComponentInChildren<PlayerController>();
        _player.gameObject.SetActive(false);

        _playerSkin = FindObjectOfType<PlayerShopSkiner>();

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// True when paying leaves zero or more. Currency 500 with price 500 is enough; 499 is not.
    /// </summary>
    bool IsEnoughCurrency(int currency, int price)
    {
        return currency - price >= 0;
    }

    /// <summary>
    /// Pays for an ordinary car with in-game currency. With enough funds, it deducts the price,
    /// notifies the currency listener and marks the car bought. BoughtPremiumItem then makes the
    /// car active, the gun and suit markets are asked to refresh, and the container plays its
    /// upgrade animation. Otherwise only the not-enough-currency action runs.
    /// </summary>
    public void BuyNonPremiumCar(string type, ShopManager.Item carInShopManager, NewGarageCarContainer container)
    {
        if (IsEnoughCurrency(Progress.game.currency, carInShopManager.price))
        {
            Progress.game.currency -= carInShopManager.price;

            // Invoked only when something has subscribed.
            if (InterfaceControllersView.OnCurrencyChangedAct != null)
            {
                InterfaceControllersView.OnCurrencyChangedAct();
            }

            Progress.game.carsBought[type] = true;
            BoughtPremiumItem(type);
            OnSomethingBought();
            container.ShowUpgradeAnim();
        }
        else
        {
            InterfaceControllersView.OnNotEnoughtCurrencyAct();
        }
    }

    void OnSomethingBought()
    {
        MarketNotificator.OnRefreshGunsNeeded(true);
        MarketNotificator.OnRefreshSuitsNeeded(true);
    }

    /// <summary>
    /// current must be a key of Progress.game.carsBought and the name of a car in ShopManager.cars.
    /// Blocked clicks and already bought cars are ignored, and non-premium cars go to
    /// BuyNonPremiumCar. In debug builds, a premium car opens a modal whose Buy button grants it
    /// directly. Otherwise car 1 goes through InAppManager. Cars 2 to 4 start a test drive until
    /// their test drive flag is set, and after that go to a store purchase.
    /// </summary>
    public void OnBuyCarButtonClick(NewGarageCarContainer container, string current)
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }

        if (Progress.game.carsBought[current])
        {
            return;
        }
        if (!Progress.game.carsBought[current])
        {
            var shopCar = ShopManager.instance.cars.Find(item => item.name == current);
            var carIsPremium = shopCar.isPremium;

            if (!carIsPremium)
            {
                BuyNonPremiumCar(current, shopCar, container);
                return;
            }
       
            var carNumber = GetCarNumber(current);

            if (DebugFacade.isDebug)
            {
                ModalWindow.instance.Show("Debug buy premium item " + current,
                    new ButtonInfo("Buy", () =>
                    {
                        BoughtPremiumItem(current);
                    }));
            }
            else
            {
                // Example: DarkFury (3) with testDriveFury false sets testCarIndex to 3 and loads
                // the Trip scene. Once the flag is true, the next click buys darkfury through
                // Purchaser, and BoughtPremiumItem runs on success.
                switch (carNumber)
                {
                    case 1:
                        InAppManager.instance.Purchase(Purchase.Buggy, () =>
                        {
                            BoughtPremiumItem(current);
                        });
                        break;
                    case 2:
                        if (Progress.game.testDrivebike)
                        {
                            CompleteProject.Purchaser.BuyProductID(CompleteProject.Purchaser.bike, () =>
                            {
                                BoughtPremiumItem(current);
                            }, null);
                            return;
                        }
                        else
                        {
                            Entrance.testCarIndex = 2;
                            startTEstDrive();
                        }
                        break;
                    case 3:
                        if (Progress.game.testDriveFury)
                        {
                            CompleteProject.Purchaser.BuyProductID(CompleteProject.Purchaser.darkfury, () =>
                            {
                                BoughtPremiumItem(current);
                            }, null);
                            return;
                        }else
                        { Entrance.testCarIndex = 3;
                        startTEstDrive();
                     
                        }
                        break;
                    case 4:
                        if (Progress.game.testDriveVelociraptor)
                        {
                            CompleteProject.Purchaser.BuyProductID(CompleteProject.Purchaser.velociraptor, () =>
                            {
                                BoughtPremiumItem(current);
                            }, null);
                        }
                        else
                        {
                            Entrance.testCarIndex = 4;
                            startTEstDrive();
                        }
                        break;
                }
            }
        }
    }


    /// <summary>
    /// Sets the test level flag and the chosen car's test drive flag before loading the Trip scene,
    /// so a later click on that car takes the purchase branch. Indexes other than 2, 3 and 4 set no
    /// car flag but still load the scene.
    /// </summary>
    void startTEstDrive()
    {
        Entrance.isTestLevel = true;
        if (Entrance.testCarIndex == 2)
        { Progress.game.testDrivebike = true;
            
        }else
        {
            if (Entrance.testCarIndex == 3)
            { Progress.game.testDriveFury = true;
                

            } else  if (Entrance.testCarIndex == 4)
            { Progress.game.testDriveVelociraptor = true;}
            
           

        }
   
        Game.LoadLevel(Game.Scene.Trip);
    }

    /// <summary>
    /// Grants a car: it plays the purchase sound, marks the car bought and active, redraws the
    /// slots, selects the car and records that a purchase happened.
    /// </summary>
    void BoughtPremiumItem(string current)
    {
        
        
        // When AdvertWrapper.isPayAvail is false, the first two grants of the checked names only
        // bump a PlayerPrefs counter and redraw. For example, "Bike" with counter 0 stores 1 and
        // returns, 1 stores 2 and returns, and 2 passes through to the grant.
        if (AdvertWrapper.isPayAvail == false)
        {
            var temp = 0;
            if (current == "DarkFury")
            {
                temp = PlayerPrefs.GetInt("ga_darkfury", 0);
                if (temp < 2)
                {
                    PlayerPrefs.SetInt("ga_darkfury", temp + 1);
                    ChangeIndexes(0);
                    return;
                }
            }

            if (current == "Bike")
            {
                temp = PlayerPrefs.GetInt("ga_bike", 0);
                if (temp < 2)
                {
                    PlayerPrefs.SetInt("ga_bike", temp + 1);
                    ChangeIndexes(0);
                    return;
                }
            }

            if (current == "Velociraptor")
            {
                temp = PlayerPrefs.GetInt("ga_velociraptor", 0);
                if (temp < 2)
                {
                    PlayerPrefs.SetInt("ga_velociraptor", temp + 1);
                    ChangeIndexes(0);
                    return;
                }
            }
        }
        Audio.PlayAction(Audio.Action.OnBuyItem);
        Progress.game.carsBought[current] = true;
        Progress.game.activeBobCar = current;

        ChangeIndexes(0);
        OnCarChoosen(current);
        Progress.game.atLeastOnePurchase = true;
    }

    /// <summary>
    /// Shifts every slot to the previous shop car, wrapping at the start; the right button below
    /// does the same with +1.
    /// </summary>
    public void OnButtonLeftScrollClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        Audio.PlayAction(Audio.Action.OnClick);
        ChangeIndexes(-1);
    }

    public void OnButtonRightScrollClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        Audio.PlayAction(Audio.Action.OnClick);
        ChangeIndexes(1);
    }

    /// <summary>
    /// Writes a price or a test drive label into container._textPrice. Car 0 and unknown names
    /// leave the text untouched. Car 1 shows its in-game price from ShopManager. Cars 2 to 4 ask
    /// Purchaser for the store price string and fall back to PriceConfig's default when it is
    /// empty.
    /// </summary>
    public void SetCarPrice(NewGarageCarContainer container, string type)
    {
        var price = string.Empty;
        var carNumber = GetCarNumber(type);

        switch (carNumber)
        {
            case 0:
                return;
            case 1:
                price = ShopManager.instance.cars.Find(item => item.name == type).price.ToString();
                break;
            case 2:
                price = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.bike);

                if (string.IsNullOrEmpty(price))
                {
                    price = PriceConfig.instance.carPrices.bikeDefaultPrice;
                }
                break;
            case 3:
                price = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.darkfury);

                if (string.IsNullOrEmpty(price))
                {
                    price = PriceConfig.instance.carPrices.jetcarDefaultPrice;
                }
                break;
            case 4:
                price = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.velociraptor);

                if (string.IsNullOrEmpty(price))
                {
                    price = PriceConfig.instance.carPrices.blasterDefaultPrice;
                }
                break;
            case 5:
                break;
        }

        if (carNumber == 1)
        {
            container._textPrice.text = price;
        }


        // While the test drive flag is false, the price is replaced by the localized "TEST DRIVE"
        // label and the price box is restyled, and the method returns before writing the price.
        if (carNumber == 2)
        {
            //override price string to Test  drive
            if (!Progress.game.testDrivebike)
            { //set style for  text
                //set ContentSizeFitter and HorizontalLayoutGroup disable for parent

                var parentHorizontalLayoutGroup = container._textPrice.GetComponentInParent<HorizontalLayoutGroup>();
                if (parentHorizontalLayoutGroup != null)
                {
                    parentHorizontalLayoutGroup.childForceExpandWidth = false;
                    // The layout group's object must also carry a ContentSizeFitter. Disabling it
                    // and child expansion lets the fixed insets set next hold.
                    parentHorizontalLayoutGroup.GetComponent<ContentSizeFitter>().enabled = false;
                }

                // set parent size
                RectTransform  parentTextRect = ((RectTransform) container._textPrice.transform.parent);
                if (parentTextRect  != null)
                {  
                    // Insets the text's parent by 2 units on each side: offsetMin is (2, 2) and
                    // offsetMax is (-2, -2).
                    parentTextRect.offsetMax = Vector2.one * -2;
                    parentTextRect.offsetMin = Vector2.one * 2;
                } 
                //set best fit resizing
                container._textPrice.resizeTextForBestFit = true;
                //set text
                container._textPrice.text = LanguageManager.Instance.GetTextValue("TEST DRIVE");
                //set background color
                var parentimage = container._textPrice.GetComponentInParent<Image>();
                if (parentimage != null)
                {
                    parentimage.color = new Color(1, 0.61960787f, 0);
                    }
                //set text aligment
                container._textPrice.alignment = TextAnchor.MiddleCenter;
                //set text color
                container._textPrice.color = Color.white;
                return;
            }
            
            container._textPrice.text = price;
            
            
        }

        // Same handling as car 2, keyed on testDriveFury.
        if (carNumber == 3)
        {
            //override price string to Test  drive
            if (!Progress.game.testDriveFury)
            { //set style for  text
                //set ContentSizeFitter and HorizontalLayoutGroup disable for parent

                var parentHorizontalLayoutGroup = container._textPrice.GetComponentInParent<HorizontalLayoutGroup>();
                if (parentHorizontalLayoutGroup != null)
                {
                    parentHorizontalLayoutGroup.childForceExpandWidth = false;
                    parentHorizontalLayoutGroup.GetComponent<ContentSizeFitter>().enabled = false;
                }

                // set parent size
                RectTransform  parentTextRect = ((RectTransform) container._textPrice.transform.parent);
                if (parentTextRect  != null)
                {  
                    parentTextRect.offsetMax = Vector2.one * -2;
                    parentTextRect.offsetMin = Vector2.one * 2;
                } 
                //set best fit resizing
                container._textPrice.resizeTextForBestFit = true;
                //set text
                container._textPrice.text = LanguageManager.Instance.GetTextValue("TEST DRIVE");
                //set background color
                var parentimage = container._textPrice.GetComponentInParent<Image>();
                if (parentimage != null)
                {
                    parentimage.color = new Color(1, 0.61960787f, 0);
                }
                //set text aligment
                container._textPrice.alignment = TextAnchor.MiddleCenter;
                //set text color
                container._textPrice.color = Color.white;
                return;
            }

            container._textPrice.text = price;


        }


        // Same handling as car 2, keyed on testDriveVelociraptor.
        if (carNumber == 4)
        {
            //override price string to Test  drive
            if (!Progress.game.testDriveVelociraptor)
            { //set style for  text
                //set ContentSizeFitter and HorizontalLayoutGroup disable for parent

                var parentHorizontalLayoutGroup = container._textPrice.GetComponentInParent<HorizontalLayoutGroup>();
                if (parentHorizontalLayoutGroup != null)
                {
                    parentHorizontalLayoutGroup.childForceExpandWidth = false;
                    parentHorizontalLayoutGroup.GetComponent<ContentSizeFitter>().enabled = false;
                }

                // set parent size
                RectTransform  parentTextRect = ((RectTransform) container._textPrice.transform.parent);
                if (parentTextRect  != null)
                {  
                    parentTextRect.offsetMax = Vector2.one * -2;
                    parentTextRect.offsetMin = Vector2.one * 2;
                } 
                //set best fit resizing
                container._textPrice.resizeTextForBestFit = true;
                //set text
                container._textPrice.text = LanguageManager.Instance.GetTextValue("TEST DRIVE");
                //set background color
                var parentimage = container._textPrice.GetComponentInParent<Image>();
                if (parentimage != null)
                {
                    parentimage.color = new Color(1, 0.61960787f, 0);
                }
                //set text aligment
                container._textPrice.alignment = TextAnchor.MiddleCenter;
                //set text color
                container._textPrice.color = Color.white;
                return;
            }

            container._textPrice.text = price;


        }
    }

    /// <summary>
    /// Shows the active car's model again after another car was previewed.
    /// </summary>
    public void ResetCarPreview()
    {
        _view.ShowCar(Progress.game.activeBobCar);
    }

    /// <summary>
    /// Tells preview listeners that nothing is selected (false, -1), shows the active car and
    /// closes every slot's description.
    /// </summary>
    public void ClearDescriptionsAndPreviews()
    {
        OnSelectDeselectCarPreview(false, -1);
        ResetCarPreview();
        HideAllDescriptions();
    }

    /// <summary>
    /// Only the panel at slot exclude stays active; the default -1 matches no slot, so all close.
    /// The view must hold at least _countOfItems containers.
    /// </summary>
    public void HideAllDescriptions(int exclude = -1)
    {
        for (var i = 0; i < _countOfItems; i++)
        {
            _view.GetContainers()[i].descriptionPanel.SetActive(i == exclude);
        }
    }

    /// <summary>
    /// Toggles the description of type's slot. The car's shop index is found by name, then its slot
    /// by searching _indexes. For example, if slot 2 shows shop car 4, clicking its info gives
    /// shopCar 4 and index 2. An opened panel closes the others and previews that car; a closed one
    /// restores the active car.
    /// </summary>
    public void OnDescriptionClick(NewGarageCarContainer container, string type)
    {
        Audio.PlayAction(Audio.Action.OnClick);

        var shopCar = ShopManager.instance.cars.IndexOf(ShopManager.instance.cars.Find(car => car.name == type));
        var index = _indexes.IndexOf(shopCar);

        // activeSelf is read after ChangeDescription, so the event and the branch below see the
        // panel as the view left it.
        _view.ChangeDescription(index, !container.descriptionPanel.activeSelf);
        OnSelectDeselectCarPreview(container.descriptionPanel.activeSelf, shopCar);

        if (container.descriptionPanel.activeSelf)
        {
            HideAllDescriptions(index);
        }
        else
        {
            ResetCarPreview();
            return;
        }

        // _indexes[index] equals shopCar, so this previews the clicked car.
        _view.ShowCar(ShopManager.instance.cars[_indexes[index]].name);
    }
}
