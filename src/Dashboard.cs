/*
 * Drives the top bar that shows energy, soft-coin and hard-coin counts. It slides with HOTween
 * between a position just inside the top screen edge and one just outside it, and tracks the slide
 * with a four-step status. While enabled it listens to EventManager for currency, item, user and
 * popup-layer changes and refreshes the cells, skipping refreshes while Invisible because
 * OnWillVisible refreshes everything on each show. Popup layers dim and lock the bar through
 * SetActive, and cell presses open shop or energy popups that are reported through onPopupOpened.
 */
using UnityEngine;
using Holoville.HOTween;
using Ixtefen;

public class Dashboard : MonoBehaviour {

	/// <summary>
	/// The Will values cover a slide in progress; Show and Hide ignore calls when the bar is
	/// already heading to, or resting at, the requested side.
	/// </summary>
	public enum DashboardStatus {
		WillVisible,
		Visible,
		WillInvisible,
		Invisible,
	}


	/// <summary>
	/// Visible and hidden positions differ by exactly this height, so the bar slides by its own
	/// height.
	/// </summary>
	private const float dashboardHeight = 0.6f;

	
	private DataManager			dataManager;
	private DashboardStatus		_status = DashboardStatus.Invisible;
	private bool				_isActive = true;				// the final active status
	/// <summary>
	/// Applied by OnWillVisible on the next show; popup-layer events write only here while the bar
	/// is hidden or leaving.
	/// </summary>
	private bool				_isWillActive = true;			// the stored active status
	private bool 				_isDarkModeEnabled = true;

	private Vector3				visiblePos;
	private Vector3				invisiblePos;

	[Header("Linked Objects")]
	public GameObject			board;
	public CNEnergyLock			cnEnergyCell;	//Energy show  
	public DashboardCell		energyCell;		// Energy item
	public DashboardCell		softCoinCell;	// Yin Yang
	public DashboardCell		hardCoinCell;	//Money
	public DashboardTimer		energyTimer;	//Energy Timer
	private static Dashboard _instance;	
	public static Dashboard Instance
	{
		get{ return _instance; }
	}

	[Header("Sprites")]
	public Sprite				infiniteEnergySprite;

	[Header("Energy Infinite Timer")]
	public EnergyInfiniteCell energyInfiniteCell;

	public bool isActive {
		get {
			return _isActive;
		}
		set {
			SetActive( value );
		}
	}
	public DashboardStatus status {
		get {
			return _status;
		}
	}

	/// <summary>
	/// Only the first Dashboard becomes the instance and runs Init; any later one keeps neither
	/// role.
	/// </summary>
	void Awake() {
		if( _instance == null ){
			_instance = this;
			Init();
		}
	}

	void Init () {
		dataManager = DataManager.Instance;

		// With orthoScreenHeight 10, visible y is 5 - 0.3 = 4.7 and hidden y is 5.3, so the bar's
		// centre sits half its height inside or outside the top edge.
		visiblePos = new Vector3( transform.position.x, Device.orthoScreenHeight * 0.5f - dashboardHeight * 0.5f, transform.position.z );
		invisiblePos = new Vector3( transform.position.x, Device.orthoScreenHeight * 0.5f + dashboardHeight * 0.5f, transform.position.z );

		_status = DashboardStatus.Invisible;
		transform.position = invisiblePos;
		board.SetActive( false );
		// The timer starts out visible, so it is hidden here at once without a fade.
		energyTimer.Hide( false );
		InitCells();
	}

	void InitCells() {
		float hMargin = iSlash.Config.uiContentMargin;
		float screenW = Device.orthoScreenWidth;
		float gap = 0;
		// Spare width split into three slots, e.g. screen 6, short cells 1.5 wide each, margin
		// 0.2: (6 - 4.5 - 0.4) / 3 ≈ 0.37, which is not above 0.5, so short backgrounds stay.
		float dW = ( screenW - ( energyCell.GetWidth( false ) + softCoinCell.GetWidth( false ) + hardCoinCell.GetWidth( false ) + gap ) - hMargin * 2 ) / 3;
		if( dW < 0 ){
			dW = 0;
		}
		
		// Long backgrounds are used only when the wider cells still leave more than 0.2 per slot;
		// otherwise dW keeps its short-layout value.
		if( dW > 0.5f ){	// use long bg
			float newDW = ( screenW - ( energyCell.GetWidth( true ) + softCoinCell.GetWidth( true ) + hardCoinCell.GetWidth( true ) + gap ) - hMargin * 2 ) / 3;
			if( newDW > 0.2f ){
				dW = newDW;
				energyCell.SetLongBg( true );
				softCoinCell.SetLongBg( true );
				hardCoinCell.SetLongBg( true );
			}
		}
		// Energy is left-aligned at the margin, hard coin right-aligned, and soft coin placed dW
		// after the energy cell's right edge; currentWidth reflects SetLongBg, so this must come
		// after it.
		Vector3 pos = energyCell.transform.position;
		pos.x = -screenW * 0.5f + hMargin + energyCell.currentWidth * 0.5f;
		energyCell.transform.position = pos;

		pos = softCoinCell.transform.position;
		pos.x = energyCell.transform.position.x + dW + energyCell.currentWidth * 0.5f + softCoinCell.currentWidth * 0.5f;
		softCoinCell.transform.position = pos;

		pos = hardCoinCell.transform.position;
		pos.x = screenW * 0.5f - hMargin - hardCoinCell.currentWidth * 0.5f;
		hardCoinCell.transform.position = pos;

		pos = energyTimer.transform.position;
		pos.x = energyCell.transform.position.x + energyCell.currentWidth * 0.5f - 0.687f;
		energyTimer.transform.position = pos;
	}

	public void Show( bool withAnimation = true ) {
		if( _status == DashboardStatus.WillVisible || _status == DashboardStatus.Visible ){
			return;
		}
		// Killing any running slide lets a reverse call start from wherever the bar is now.
		HOTween.Kill( transform );
		OnWillVisible();
		if( withAnimation ){
			HOTween.To (transform, 0.25f, new TweenParms ().Prop ("position", visiblePos).Ease (EaseType.EaseOutSine).OnComplete (OnVisible));
		}
		else{
			// Without animation the status jumps straight to Visible once OnWillVisible has
			// refreshed the cells.
			OnVisible();
			transform.position = visiblePos;
		}
	}

	public void Hide( bool withAnimation = true ) {
		if( _status == DashboardStatus.WillInvisible || _status == DashboardStatus.Invisible ){
			return;
		}
		HOTween.Kill( transform );
		OnWillInvisible();
		if( withAnimation ){
			HOTween.To (transform, 0.2f, new TweenParms ().Prop ("position", invisiblePos).Ease (EaseType.EaseInSine).OnComplete (OnInvisible));
		}
		else {
			OnInvisible();
			transform.position = invisiblePos;
		}
	}

	void OnWillVisible() {
		_status = DashboardStatus.WillVisible;
		board.SetActive( true );
		// Applies the active state stored while hidden, e.g. false if a popup layer opened in the
		// meantime.
		SetActive( _isWillActive );
		// Status is WillVisible here, so UpdateEnergy shows or hides the timer without a fade.
		UpdateEnergy();
		UpdateSoftCoin();
		UpdateHardCoin();


	}
	void OnVisible() {
		_status = DashboardStatus.Visible;
	}
	void OnWillInvisible() {
		_status = DashboardStatus.WillInvisible;
	}

	void OnInvisible() {
		_status = DashboardStatus.Invisible;
		board.SetActive( false );


	}

	/// <summary>
	/// Soft coin is refreshed even when the state is unchanged; a real change writes both flags, so
	/// a later show keeps it.
	/// </summary>
	public void SetActive( bool isActive ) {
		UpdateSoftCoin();
		if( _isActive == isActive ){
			return;
		}
		_isActive = _isWillActive = isActive;
		energyCell.SetActive( isActive );
		softCoinCell.SetActive( isActive );
		hardCoinCell.SetActive( isActive );
		// Becoming active always clears the dimming; becoming inactive dims only when dark mode is
		// enabled.
		if( isActive || _isDarkModeEnabled ){
			energyCell.SetDarkModeEnabled( !isActive );
			softCoinCell.SetDarkModeEnabled( !isActive );
			hardCoinCell.SetDarkModeEnabled( !isActive );
			if( cnEnergyCell != null ){
				cnEnergyCell.SetDarkModeEnabled( !isActive );
			}
			energyTimer.SetDarkness( !isActive );
		}
	}

	public void SetDarkModeEnabled( bool enabled ) {
		if( _isDarkModeEnabled == enabled ){
			return;
		}
		_isDarkModeEnabled = enabled;
		// Works out to dark only when inactive with dark mode enabled: active gives false either
		// way, and disabled gives false.
		bool dark = (isActive && _isDarkModeEnabled) ? false : _isDarkModeEnabled;
		energyCell.SetDarkModeEnabled( dark );
		softCoinCell.SetDarkModeEnabled( dark );
		hardCoinCell.SetDarkModeEnabled( dark );
		energyTimer.SetDarkness( dark );
	}

	void UpdateEnergy() {
		if(!dataManager.userData.hasInfiniteEnergy){
			InGameItem energyItem = dataManager.energyItem;
			int totalVolume = energyItem.count;
			InGameItemSettings itemSettings = energyItem.settings;
			int count;
			int progress;
			Energy.GetEnergyCounts( totalVolume, out count, out progress );
			// Integer division, e.g. maxAmount 300 with energyUnit 10 gives a cap of 30, shown as
			// count/30.
			int maxCount = itemSettings.maxAmount / dataManager.basicSettings.energyUnit;
			energyCell.SetContent( count + "/" + maxCount );

			// The timer fades in only once the bar is fully Visible; hiding also fades while
			// sliding out and jumps otherwise.
			if (count < maxCount) {
				ShowEnergyTimer (_status == DashboardStatus.Visible);
			} else {
				HideEnergyTimer (((_status == DashboardStatus.Visible) || (_status == DashboardStatus.WillInvisible)));
			}
		}
		else{
			energyCell.SetContent( infiniteEnergySprite );
			HideEnergyTimer( ((_status == DashboardStatus.Visible) || (_status == DashboardStatus.WillInvisible)) );
		}
	}

	public void UpdateSoftCoin() {
		// The displayed soft coins subtract tempSoftCoinCount from the stored total.
		softCoinCell.SetContent( ( dataManager.softCoin - dataManager.tempSoftCoinCount ).ToString() );
	}
	void UpdateHardCoin() {
		hardCoinCell.SetContent( ( dataManager.hardCoin ).ToString() );
	}

	/// <summary>
	/// While Invisible the update is skipped, since OnWillVisible refreshes all cells on the next
	/// show.
	/// </summary>
	void OnHardCoinCountChanged() {
		if (_status == DashboardStatus.Invisible) {
			return;
		}
		UpdateHardCoin();
	}
	void OnSoftCoinCountChanged() {
		if (_status == DashboardStatus.Invisible) {
			return;
		}
		UpdateSoftCoin();
	}

	void OnInGameItemChanged( InGameItem item ) {
		if (_status == DashboardStatus.Invisible) {
			return;
		}
		string key = item.settings.key;
		if( key == InGameItemKeys.GetEnergyKey() ){
			UpdateEnergy();
		}
	}

	void ShowEnergyTimer( bool withAnimation ) {
		energyTimer.Show( withAnimation );
	}
	void HideEnergyTimer( bool withAnimation ) {
		energyTimer.Hide( withAnimation );
	}

	/// <summary>
	/// When visible or appearing the bar is deactivated at once; when hidden or leaving only the
	/// stored flag changes, to be taken up by OnWillVisible.
	/// </summary>
	void OnPopupLayerVisible() {
		if( _status == DashboardStatus.Visible || _status == DashboardStatus.WillVisible ){
			SetActive( false );
		}
		else{
			_isWillActive = false;
		}
	}
	void OnPopupLayerInvisible() {
		if( _status == DashboardStatus.Visible || _status == DashboardStatus.WillVisible ){
			SetActive( true );
		}
		else{
			_isWillActive = true;
		}
	}

	void OnPopupVisible( Popup popup ) {
		if( popup.type == PopupType.FullScreen ){

		}
	}
	void OnPopupInvisible( Popup popup ) {
		if( popup.type == PopupType.FullScreen ){


		}
	}
	
	void OnGameSettingsChanged() {
		UpdateEnergy();
	}

	void OnUserChanged( string playerId, UserData userData ) {
		UpdateEnergy();
	}

	void OnVGoodsChanged( string[] vGoods ) {
		bool update = true;
		foreach( string goodID in vGoods ) {
			if( goodID == Energy.INFINITE_ENERGY_KEY ){
				update = true;
				break;
			}
		}
		if( update ){
			UpdateEnergy();
		}
	}
	/// <summary>
	/// Presses are ignored while dimmed or sliding. Names match DashboardCell.cellName: Energy
	/// opens the energy purchase popup unless energy is infinite, and the coin cells open the shop
	/// on tab 1 or 2.
	/// </summary>
	public void OnCellButtonPressed( string cellName ) {
		if( !_isActive || _status != DashboardStatus.Visible ){
			return;
		}
		if (cellName == "Energy") 
		{
			if (dataManager.IsUserEnergyInfinite) {
				return;
			}
			Popup popup = PopupManager.CreateEnergyBuyBigPopup ("EnergyCell", false);
			popup.Show (true, true);
			OpenNewPopup (popup);
		} 
		else if( cellName == "Soft Coin" ){
			Popup popup = PopupManager.CreateShop("CNShopButton");
			(popup.content as CNShopContent).ShowTab(1);
			popup.Show( true, true );
			OpenNewPopup (popup);
		}
		else if( cellName == "Hard Coin" ){
			Popup popup = PopupManager.CreateShop("CNShopButton");
			(popup.content as CNShopContent).ShowTab(2);
			popup.Show( true, true );
			OpenNewPopup (popup);
		}
	}
	/// <summary>
	/// Store popups are not passed to onPopupOpened.
	/// </summary>
	public void OnButtonPressed( Button button ) {
		if( !_isActive || _status != DashboardStatus.Visible ){
			return;
		}
		string buttonName = button.buttonName;
		if( buttonName == "Store" ){
			Popup popup = PopupManager.CreateStorePopup( "Dashboard", null );
			popup.Show( true, true );
		}
	}


	/// <summary>
	/// Handlers are added while enabled; OnDisable and OnDestroy both remove them, and removing a
	/// handler that is already gone has no effect.
	/// </summary>
	void OnEnable() {
		EventManager.OnHardCoinCountChanged += OnHardCoinCountChanged;
		EventManager.OnSoftCoinCountChanged += OnSoftCoinCountChanged;
		EventManager.OnInGameItemChanged += OnInGameItemChanged;
		EventManager.OnGameSettingsChanged += OnGameSettingsChanged;

		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnPopupVisible += OnPopupVisible;
		EventManager.OnPopupInvisible += OnPopupInvisible;
		EventManager.OnUserChanged += OnUserChanged;
		EventManager.OnVGoodsChanged += OnVGoodsChanged;

		EventManager.OnUserWithInfiniteEnergy += OnUserWithInfiniteEnergy;
	}

	void OnDisable() {
		UnsubscribeEvent();
	}

	void OnDestroy() {
		UnsubscribeEvent();
	}

	void UnsubscribeEvent() {
		EventManager.OnHardCoinCountChanged -= OnHardCoinCountChanged;
		EventManager.OnSoftCoinCountChanged -= OnSoftCoinCountChanged;
		EventManager.OnInGameItemChanged -= OnInGameItemChanged;
		EventManager.OnGameSettingsChanged -= OnGameSettingsChanged;
		
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnPopupVisible -= OnPopupVisible;
		EventManager.OnPopupInvisible -= OnPopupInvisible;
		EventManager.OnUserChanged -= OnUserChanged;
		EventManager.OnVGoodsChanged -= OnVGoodsChanged;

		EventManager.OnUserWithInfiniteEnergy -= OnUserWithInfiniteEnergy;
	}

	/// <summary>
	/// Starts the infinite-energy countdown display only when asked to and only when the cell is
	/// assigned.
	/// </summary>
	void OnUserWithInfiniteEnergy( bool showIndex ) {
		if (showIndex && energyInfiniteCell != null) {
			energyInfiniteCell.UpdateComponent();
			energyInfiniteCell.StartEnergyInfiniteCD ();
		}
	}

	public System.Action<Popup>	 onPopupOpened;	// called with each popup opened from a cell
	/// <summary>
	/// Notifies onPopupOpened listeners if any are attached.
	/// </summary>
	private void OpenNewPopup(Popup pop){
		if (onPopupOpened != null) {
			onPopupOpened (pop);
		}
	}
}
