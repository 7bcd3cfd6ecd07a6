/*
 * Runs the wheel shop. It creates one WheelButton per wheel model, tracks which button is open and
 * which wheel is being previewed, and turns a buy press into either a paid purchase after
 * confirmation or a free install of a wheel already owned. Selecting a size enables it on the car
 * through WheelController without saving. CompleteBuy saves the car and refreshes every button and
 * the car icon, while BackButton and OnHide return to the fitted wheel.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class WheelPanel : Singleton<WheelPanel>
{
    public readonly List<WheelButton> _wheelObjectsList = new List<WheelButton>();

    [SerializeField]
    private Transform buttonsParrent;
    [SerializeField]
    private GameObject wheelButtonPrefab;
    [SerializeField]
    private BuyButton buyButton;

    private int _cost; // Стоимость колеса
    private WheelButton _activeButton;
    private Wheel _activeWheel = new Wheel(0, 0);
    private Panel _panel;

    private void Awake()
    {
        _panel = GetComponent<Panel>();
        _panel.OnHide += OnHide;

        // Button i gets wheel ID i, so IDs run from 0 to WheelsCount minus one, in list order.
        for (int i = 0; i < CarInformation.Instance.WheelsCount(); i++) // Заполняем кнопками колес
        {
            WheelButton button = Instantiate(wheelButtonPrefab, buttonsParrent).GetComponent<WheelButton>();
            button.UpdateButton(i);
            _wheelObjectsList.Add(button);
        }

        buyButton.gameObject.SetActive(false);

        // The price is computed once here and is the same for every wheel.
        _cost = PriceController.CalculatePrice(Globals.WHEEL_COST);
    }

    private void UpdateButtons()
    {
        foreach(WheelButton wheelButton in _wheelObjectsList)
        {
            wheelButton.UpdateButton();
        }
    }

    /// <summary>
    /// Closing the open button and going back to the fitted wheel on hide means no button is still
    /// enabled and no choice is left to pay for when the panel next appears.
    /// </summary>
    private void OnHide()
    {
        if(_activeButton)
            _activeButton.DisableButton();
        _activeButton = null;
        _activeWheel = WheelController.instance.CurrentWheel;
        buyButton.UpdateButton(_activeWheel);
    }

    /// <summary>
    /// Выбор колеса
    /// </summary>
    public void SelectWheel(Wheel wheel)
    {
        WheelController.instance.Enable(wheel);
        _activeWheel = wheel;
        buyButton.UpdateButton(wheel);
    }

    /// <summary>
    /// Активация кнопки колеса
    /// </summary>
    public void ActiveButton(WheelButton wheelButton)
    {
        if (_activeButton)
            _activeButton.DisableButton();

        // Pressing the open button again closes it; it was already disabled above, so only the
        // reference needs clearing.
        if (_activeButton == wheelButton)
        {
            _activeButton = null;
            return;
        }

        _activeButton = wheelButton;

        // Passing null closes any open button without opening another, which is how CompleteBuy
        // uses it.
        if(wheelButton != null)
            _activeButton.EnableButton();
    }

    /// <summary>
    /// Нажатие на кнопку покупки колеса
    /// </summary>
    public void BuyClick()
    {
        // Nothing happens when the preview is the fitted wheel. An unowned wheel goes through the
        // paid popup, and an owned one is installed at once at no cost.
        if (object.Equals(_activeWheel, WheelController.instance.CurrentWheel)) return;

        if (!WheelController.instance.Purchased(_activeWheel))
        {
            string message = I2.Loc.ScriptLocalization.Get("WHEEL_BUY") + "\n<b>" + I2.Loc.ScriptLocalization.Get("COST").Replace("<price>", "$" + _cost.ToString("N0")) + "</b>";
            PopUpController.instance.ShowPopUp(I2.Loc.ScriptLocalization.Get("CONFIRM").ToUpper(), message, null, Buy);
        }
        else
        {
            if (object.Equals(WheelController.instance.CurrentWheel, _activeWheel)) return;

            WheelController.instance.Install(_activeWheel);

            CompleteBuy();
        }
    }

    // Покупка колеса
    private void Buy()
    {
        if (!CoinsController.SubtractCoins(_cost, true, true))
        {
            return;
        }

        // Logs the spend as a coin sink, tagging the wheel by ID and size, for example
        // "Wheel:ID3:1".
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", _cost, "Parts", "Wheel:ID" + _activeWheel.ID + ":" + _activeWheel.Size);

        // Purchase takes no argument, so it relies on WheelController still holding the wheel last
        // enabled in SelectWheel.
        WheelController.instance.Purchase();

        CompleteBuy();
    }

    // Завершение обработки покупки колеса
    private void CompleteBuy()
    {
        GarageController.CurrentCar.Save(typeof(WheelController));
        buyButton.GetComponent<BuyButton>().UpdateButton(_activeWheel);

        ActiveButton(null);

        UpdateButtons();

        GarageController.UpdateCarIcon();
    }

    public void BackButton()
    {
        // Refresh is called only when the previewed wheel differs from the fitted one.
        if (!object.Equals(WheelController.instance.CurrentWheel, _activeWheel))
        {
            WheelController.instance.Refresh();
        }
        PanelViewQueue.instance.Hide();
    }
}
