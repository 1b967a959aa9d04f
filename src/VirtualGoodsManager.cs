using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using VirtualGoodsFramework;

/// <summary>
/// Virtual goods framework manager.
/// Misc notes:
/// 	makes its GameObject DontDestroyOnLoad when Awake is called (if dontDestroyOnLoad is set)
/// </summary>
public class VirtualGoodsManager : MonoBehaviour {
    // const events defining our analytics tracking
    public static string AEVT_CURRENCY_PURCHASE = "currency_purchase"; // when a currency product is purchased
    public static string AEVT_NONCONSUMABLE_PURCHASE = "nonconsumable_purchase"; // when a non-consumable product good is purchased
    public static string AEVT_CONSUMABLE_PURCHASE = "consumable_purchase"; // when a consumable product good is purchased
    public static string AEVT_CURRENCY_AWARDED = "currency_awarded"; // analytics event string for awarding currency
    public static string AEVT_CURRENCY_SPENT = "currency_spent"; // analytics event string for spending currency
    public static string AEVT_KEY_CURRENCY = "currency"; // key that identifies the currency system that was modified
    public static string AEVT_KEY_QUANTITY = "quantity"; // key that identifies the quantity that was modified
    public static string AEVT_PRODUCT_PURCHASE = "product_purchase";
    public static string AEVT_PRODUCT_CONSUME = "product_consumed";
    public static string AEVT_KEY_PRODUCT = "product";
    public static string AEVT_KEY_PRICE = "price";
    
    // key names for our local storage
    public static string PKEY = "vg-";

    // defines when to automatically initialze the VGF system
    public enum InitializeWhen {
        Manual,     // leave it to the game to manually initialize (call Init)
        Awake,      // initialize the manager on Awake
        Start,      // initialize on Start
    };

    // defines when to automatically initialize the VGF from local storage
    public enum LocalLoadWhen {
        Manual,     // leave it to the game to manuall initialize (call LoadLocal)
        Awake,      // initialize on Awake
        Start,      // initialize on Start
    };
    
    // delegates for this object
    public delegate void VirtualGoodsManagerCurrencyPurchaseHandler( VirtualCurrency currency, int amount );
    public delegate void VirtualGoodsManagerGeneralHandler();
    public delegate void VirtualGoodsManagerProductHandler( string productId );
    public delegate void VirtualGoodsManagerProductErrorHandler( string error );
    public delegate void VirtualGoodsManagerProductPurchaseHandler( string productId, string receipt, int quantity );
    public delegate void VirtualGoodsManagerProductPurchaseErrorHandler( string error, string productId, int quantity );
    public delegate void VirtualGoodsManagerWWWHandler( VirtualGoodsManager vgm );
    public delegate void VirtualGoodsManagerWWWErrorHandler( VirtualGoodsManager vgm, string error );
    
    // events that can be used to track individual purchase events
    public static event VirtualGoodsManagerWWWErrorHandler               OnRemoteXMLDataFetchError;
    public static event VirtualGoodsManagerWWWHandler                    OnRemoteXMLDataFetchDone;
    public static event VirtualGoodsManagerCurrencyPurchaseHandler       OnCurrencyPurchased;
    public static event VirtualGoodsManagerGeneralHandler                OnInitializedAppStoreDone;
    public static event VirtualGoodsManagerProductPurchaseHandler        OnPurchaseSuccessful;
    public static event VirtualGoodsManagerProductHandler                OnPurchaseRestoreSuccessful;
    public static event VirtualGoodsManagerProductPurchaseErrorHandler   OnPurchaseCancelled;
    public static event VirtualGoodsManagerProductPurchaseErrorHandler   OnPurchaseFailed;
    public static event VirtualGoodsManagerGeneralHandler                OnRestoreTransactionsFinished;
    public static event VirtualGoodsManagerProductErrorHandler           OnRestoreTransactionsFailed;
    
	public string bundleIdentifier;
	public string configFile = "vgf";                           // VirtualGoodFramework configuration file located within a resources folder
	public string androidPublicKey;                             // public key identify the android account to send billings to;
	public bool validateReceipts;                               // should receipts be validated (true/false);
	public string validateReceiptsEndpoint;                     // the web endpoint to validate receipts with;	
	public bool dontDestroyOnLoad = true;                       // when true, calls DontDestroyOnLoad when initializing this manager. 
	public InitializeWhen initializeWhen = InitializeWhen.Awake;// should the VirtualGoodsManager call Initialize on its own, or wait for someone else to explicitly call Initialize at another point in time.
	public LocalLoadWhen whenToLoadFromLocal = LocalLoadWhen.Awake; // if player choses not to manage currecy levels on their own (by manually calling LoadFromLocal), then set a time when loading from local should happen.
	public bool autoConfirmTransactions;                        // should the Vgf manage confirming receipts from the app store automatically? If not then game manager must manually, when receipt has been verified.
	public bool permitOnlinePatch = true;                       // should the VirtualGoodsManager permit to update its data from a remote XML file (default = true).
    public string remoteXMLDataURL = string.Empty;              // URL to fetch the XML file from, this will update/overwrite the configFile parameters. Note: the URL can obviously be a dynamic script as well.
	public float autoSaveInterval = 60.0f;                      // seconds between auto-saves whilst the VGF is running.
	public bool autoSaveToLocal;                                // if player choses not to manage currecy levels on their own, should auto-savings happen at all
    public bool autoSaveKeysOnChange = true;                    // default behaviour it so auto-save any keys that received a value change.
    public bool saveOnApplicationQuit = true;                   // should a save to local storage be forced when the app is quiting? (default = true)
	public bool saveOnApplicationPause = true;                  // should a save to local storage be forced when the app is paused? (default = true)
    public List<VirtualCurrency> currencies = new List<VirtualCurrency>(4); // lets start with setup for 4 currencies
    
    public List<VirtualCurrencyProduct> currencyProducts = new List<VirtualCurrencyProduct>(4); // don't for case of 4 currency products
    public List<ConsumableProduct> consumableProducts = new List<ConsumableProduct>(4);	// dont expect many.
    public List<NonConsumableProduct> nonConsumableProducts = new List<NonConsumableProduct>(4); // dont expect many.
    
	public List<VirtualCurrencyConversion> conversions; // a complete listings of all the optional conversions between one currency and another
	
	private bool isBillingAvailable = true;  // becomes false if billing is not enabled on the android menu. Used to disable IAP UIs.
	
    private Dictionary<string, VirtualGood> virtualGoods;   // name indexed list of all virtualGoods in the system (note: only VGs still attached to game GameObject exist).
    private string customData = string.Empty;
    private bool initialized = false; // true if we've properly initialized the VGF
	private bool autoSavingEnabled = false;    // value set by LoadFromLocal according to value of autoSaveToLocal
    private PurchaseFacilitator purchaseFacilitator;    // an instance of our finance facilitator (payment processing manager)
    private AnalyticsFacilitator analyticsFacilitator;  // an instance of our event logging manager
    private bool currencyProductsForFree = false;  // when we make all currecy products free during testing or development

	// our singleton instance
    private static VirtualGoodsManager _instance;
	
    //================================
    // 
    public string CustomData {
        get { return customData; }
    }
    
    //================================
    // statically access the one (and only one) instance of this manager
    public static VirtualGoodsManager instance {
        get {
            if( _instance == null ) {
                _instance = FindObjectOfType( typeof( VirtualGoodsManager )) as VirtualGoodsManager;
                if( _instance == null ) {
                    Debug.LogWarning( "unable to find VirtualGoodsManager within the scene." );
                }
            }
            
            return _instance;
        }
    }
    
    //================================
    // 
    public PurchaseFacilitator PurchaseFacilitator {
        get { return purchaseFacilitator; }
        set {
            purchaseFacilitator = value;
            
			if( purchaseFacilitator != null ) {
				if( PurchaseFacilitator.instance == null ) {
					purchaseFacilitator.Initialize(null);
				}
				
            	PurchaseFacilitator.OnPurchaseSuccessful += HandlePurchaseSuccess;
			}
        } 
    }
    
    //================================
    // 
    public AnalyticsFacilitator AnalyticsFacilitator {
        get { return analyticsFacilitator; }
        set { analyticsFacilitator = value; } 
    }
	
	//================================
	// 
    private void Awake() {
        if( dontDestroyOnLoad ) {
            DontDestroyOnLoad(gameObject);
        }
			
		analyticsFacilitator = AnalyticsFacilitator.instance;
		
        // when would you like the system to initialize itself
        if( initializeWhen == InitializeWhen.Awake && initialized == false ) {
            Initialize();
        }
        
        // when to load virtual currency levels from local storage
        if( whenToLoadFromLocal == LocalLoadWhen.Awake && initialized == true ) {
            LoadFromLocal();
        }
		
        IABAndroidManager.purchaseSucceededEvent += HandleIABAndroidManagerpurchaseSucceededEvent;
        IABAndroidManager.purchaseFailedEvent += HandleIABAndroidManagerpurchaseFailedEvent;
        IABAndroidManager.purchaseCancelledEvent += HandleIABAndroidManagerpurchaseCancelledEvent;
    }
	
	//================================
	// 
    private void OnDestroy() {
        EndRestore();
        IABAndroidManager.purchaseSucceededEvent -= HandleIABAndroidManagerpurchaseSucceededEvent;
        IABAndroidManager.purchaseFailedEvent -= HandleIABAndroidManagerpurchaseFailedEvent;
        IABAndroidManager.purchaseCancelledEvent -= HandleIABAndroidManagerpurchaseCancelledEvent;
    }
	
	//================================
	// 
    private void Start() {
        // when would you like the system to initialize itself
        if( initializeWhen == InitializeWhen.Start && initialized == false ) {
            Initialize();
        }
        
        // when to load virtual currency levels from local storage
        if( whenToLoadFromLocal == LocalLoadWhen.Start && initialized == true ) {
            LoadFromLocal();
        }
    }
		
	//================================
	// 
    public bool Initialize() {
        bool patchAvailable = false;
        
        TextAsset xmlConfig = Resources.Load( configFile, typeof( TextAsset )) as TextAsset;

		if( xmlConfig == null ) {
			configFile += "-android";
			xmlConfig = Resources.Load( configFile, typeof( TextAsset ) ) as TextAsset;
		}

        if( xmlConfig != null ) {
            patchAvailable = InitializeFromXML( xmlConfig.text );
        } else if( Debug.isDebugBuild ) {
            Debug.LogWarning( "unable to locate " + configFile + ".xml for virtual goods system initialization" );
        }

        foreach( VirtualCurrency virtualCurrency in currencies ) {
            virtualCurrency.Manager = this;
        }

        initialized = true;
        return patchAvailable;
    }
    
    //================================
    // 
    public bool UpdateFromRemoteData() {
        if( remoteXMLDataURL.Length > 0 ) {
            StartCoroutine( _UpdateFromRemoteData( remoteXMLDataURL ));
            return true;
        }
        
        return false;
    }
    
    //================================
    // 
    IEnumerator _UpdateFromRemoteData( string url ) {
        if( Debug.isDebugBuild ) {
            Debug.Log( "fetching VGF patch data from: " + url );
        }
        
        WWW www = new WWW( url );
        yield return www;
        
		// if successfull xml data retrieved, parse for the system settings
        if( www.error == null && www.text.Length > 0 ) {
            InitializeFromXML( www.text );
            
            if( OnRemoteXMLDataFetchDone != null ) {
                OnRemoteXMLDataFetchDone( this );
            }
        } else if( OnRemoteXMLDataFetchError != null ) {
            OnRemoteXMLDataFetchError( this, www.error );
        }

    }
    
    //================================
    // 
    bool InitializeFromXML( string xml ) {
        bool patchAvailable = false;        
        TextReader txt = new StringReader( xml );
        XmlDocument doc = null;
             
        try {
            // load our XML data into a document for parsing.
            doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load( txt );
            
            // aquire a link to the localization manager (if one exists) for tag lookups
            LocalizationManager localizationManager = LocalizationManager.instance;
            
            if( localizationManager == null ) {
                Debug.LogWarning( "Localization manager cannot be located" );
            }

            // configure all our currency types
            XmlNodeList currencyNodes = doc.GetElementsByTagName( "currency" );
            foreach( XmlNode currencyNode in currencyNodes ) {
        		VirtualCurrency vc = null;
				bool isKnownCurrency = false;

        		XmlAttribute attrName = currencyNode.Attributes[ "name" ];
        		if( attrName != null ) {
					string currencyName = attrName.Value;					
					// test we don't already have an instance of this currency on hand
					foreach( VirtualCurrency existing in currencies ) {
						if( existing.name == currencyName ) {
							vc = existing;
							isKnownCurrency = true;
							break;
						}
					}

					// check we didn't find an existing currency by this name
					if( vc == null ) {
						vc = new VirtualCurrency();
						vc.name = currencyName;
						vc.Manager = this;
					}

					// sample through our child nodes for all relevent virtual currency details
					foreach( XmlNode child in currencyNode.ChildNodes ) {
						string name = child.Name;
						string data = child.InnerText;

						if( name == "displayName" ) {
							vc.displayName = data;
						} else if( name == "startAmount" ) {
							vc.startAmount = System.Convert.ToInt32( data );
						} else if( name == "absoluteMax" ) {
							vc.absoluteMax = System.Convert.ToInt32( data );
						} else if( name == "maxPermittedForFree" ) {
							vc.maxPermittedForFree = System.Convert.ToInt32( data );
						} else if( name == "clearOnLoad" ) {
							vc.clearOnLoad = System.Convert.ToBoolean( data );
						} else if( name == "enableAwardAnalytics" ) {
							vc.enableAwardAnalytics = System.Convert.ToBoolean( data );
						} else if( name == "enableSpendAnalytics" ) {
							vc.enableSpendAnalytics = System.Convert.ToBoolean( data );
						}
					}

					// if we have a new currency, add to the VGF
					if( isKnownCurrency == false ) {
						currencies.Add( vc );
					}
				}
			}

            // configure all our currency type purchase descriptions
            XmlNodeList currecyProductNodes = doc.GetElementsByTagName( "currencyProduct" );
            foreach( XmlNode currencyNode in currecyProductNodes ) {
				VirtualCurrencyProduct vcp = null;
				bool isKnownCurrencyProduct = false;

        		XmlAttribute attrId = currencyNode.Attributes[ "id" ];
        		if( attrId != null ) {
					string productIdentifier = attrId.Value;
					// test we don't already have an instance of this currency on hand
					foreach( VirtualCurrencyProduct existing in currencyProducts ) {
						if( existing.productId == productIdentifier ) {
							vcp = existing;
							isKnownCurrencyProduct = true;
							break;
						}
					}

					// check we didn't find an existing currency by this name
					if( vcp == null ) {
                        vcp = new VirtualCurrencyProduct();
                        vcp.productId = productIdentifier;
					}

					// sample through our child nodes for all relevent virtual currency details
					foreach( XmlNode child in currencyNode.ChildNodes ) {
						string name = child.Name;
						string data = child.InnerText;

						if( name == "currencyName" ) {
							vcp.currencyName = data;
						} else if( name == "description" ) {
							vcp.description = data;
						} else if( name == "quantity" ) {
							vcp.quantity = System.Convert.ToInt32( data );
						} else if( name == "realLifePrice" ) {
							vcp.realLifePrice = data;
						}
					}

					// if we have a new currency, add to the VGF
					if( isKnownCurrencyProduct == false ) {
                        currencyProducts.Add( vcp );
					}
				}
			}

            // configure all our non-consumable products
            XmlNodeList nonConsumableProductNodes = doc.GetElementsByTagName( "nonConsumableProduct" );
            foreach( XmlNode nonConsumableNode in nonConsumableProductNodes ) {
				NonConsumableProduct vcp = null;
				bool isKnownNonConsumableProduct = false;

        		XmlAttribute attrId = nonConsumableNode.Attributes[ "id" ];
        		if( attrId != null ) {
					string productIdentifier = attrId.Value;
					// test we don't already have an instance of this currency on hand
					foreach( NonConsumableProduct existing in nonConsumableProducts ) {
						if( existing.productId == productIdentifier ) {
							vcp = existing;
							isKnownNonConsumableProduct = true;
							break;
						}
					}

					// check we didn't find an existing currency by this name
					if( vcp == null ) {
                        vcp = new NonConsumableProduct();
                        vcp.productId = productIdentifier;
					}

					// sample through our child nodes for all relevent virtual currency details
					foreach( XmlNode child in nonConsumableNode.ChildNodes ) {
						string name = child.Name;
						string data = child.InnerText;

						if( name == "goodId" ) {
							vcp.goodId = data;
						} else if( name == "displayName" ) {
							vcp.displayName = data;
						} else if( name == "description" ) {
							vcp.description = data;
						} else if( name == "realLifePrice" ) {
							vcp.realLifePrice = data;
						}
					}

					// if we have a new currency, add to the VGF
					if( isKnownNonConsumableProduct == false ) {
                        nonConsumableProducts.Add( vcp );
					}
				}
			}

            // configure all our consumable products
            XmlNodeList consumableProductNodes = doc.GetElementsByTagName( "consumableProduct" );
            foreach( XmlNode consumableNode in consumableProductNodes ) {
				ConsumableProduct vcp = null;
				bool isKnownConsumableProduct = false;

        		XmlAttribute attrId = consumableNode.Attributes[ "id" ];
        		if( attrId != null ) {
					string productIdentifier = attrId.Value;
					// test we don't already have an instance of this currency on hand
					foreach( ConsumableProduct existing in consumableProducts ) {
						if( existing.productId == productIdentifier ) {
							vcp = existing;
							isKnownConsumableProduct = true;
							break;
						}
					}

					// check we didn't find an existing currency by this name
					if( vcp == null ) {
                        vcp = new ConsumableProduct();
                        vcp.productId = productIdentifier;
					}

					// sample through our child nodes for all relevent virtual currency details
					foreach( XmlNode child in consumableNode.ChildNodes ) {
						string name = child.Name;
						string data = child.InnerText;

						if( name == "goodId" ) {
							vcp.goodId = data;
						} else if( name == "displayName" ) {
							vcp.displayName = data;
						} else if( name == "isMulti" ) {
							vcp.isMulti = System.Convert.ToBoolean( data );
						} else if( name == "description" ) {
							vcp.description = data;
						} else if( name == "realLifePrice" ) {
							vcp.realLifePrice = data;
						} else if( name == "quantity" ) {
							vcp.quantity = data;
						}
					}

					// if we have a new currency, add to the VGF
					if( isKnownConsumableProduct == false ) {
                        consumableProducts.Add( vcp );
					}
				}
			}

        	// configure all our global currency conversions
        	XmlNodeList conversionNodes = doc.GetElementsByTagName( "currencyConversion" );
			foreach( XmlNode conversionNode in conversionNodes ) {
				VirtualCurrencyConversion vcc = null;
				bool isKnownConversion = false;

        		XmlAttribute attrId = conversionNode.Attributes[ "id" ];
        		if( attrId != null ) {
					string name = attrId.Value;

					// test we don't already have an instance of this conversion on hand
					foreach( VirtualCurrencyConversion existing in conversions ) {
						if( existing.name == name ) {
							vcc = existing;
							isKnownConversion = true;
							break;
						}
					}

					// check we didn't find an existing conversion by this name
					if( vcc == null ) {
						vcc = new VirtualCurrencyConversion();
						vcc.name = name;
					}

					// sample through our child nodes for all relevent virtual good details
					foreach( XmlNode child in conversionNode.ChildNodes ) {
						string childName = child.Name;
						string childData = child.InnerText;

                        if( childName == "displayName" ) {          
							if( localizationManager != null ) {
								XmlAttribute attrTag = child.Attributes[ "tag" ];
								if( attrTag != null ) {
									int tag = System.Convert.ToInt32( attrTag.Value );
									childData = localizationManager.Get( tag );
								}
							}
							
                            vcc.displayName = childData;
                        } else if( childName == "description" ) {
							if( localizationManager != null ) {
								XmlAttribute attrTag = child.Attributes[ "tag" ];
								if( attrTag != null ) {
									int tag = System.Convert.ToInt32( attrTag.Value );
									childData = localizationManager.Get( tag );
								}
							}
							
                            vcc.description = childData;
                        } else if( childName == "fromCurrency" ) {
							vcc.fromCurrency = childData;
						} else if( childName == "toCurrency" ) {
							vcc.toCurrency = childData;
						} else if( childName == "mode" ) {
							vcc.mode = VirtualCurrencyConversion.Mode.Fixed;
						} else if( childName == "fromAmount" ) {
							vcc.fixedFrom = System.Convert.ToInt32( childData );
						} else if( childName == "toAmount" ) {
							vcc.fixedTo = System.Convert.ToInt32( childData );
						}
					}

					// if we have a new currency, add to the VGF
					if( isKnownConversion == false ) {
						conversions.Add( vcc );
					}
				}
			}
			
			// configure all our virtual goods now
			XmlNodeList goodNodes = doc.GetElementsByTagName( "good" );
			GameObject goodGO;
			VirtualGood virtualGood = null;						   			
			
			foreach( XmlNode goodNode in goodNodes ) {
                bool isKnownGood = false;
				
				// test we don't already have a virtual good instance attached already..
        		XmlAttribute attrId = goodNode.Attributes[ "id" ];
        		if( attrId != null ) {
					string attrValue = attrId.Value;
			
                    if( virtualGoods != null && virtualGoods.ContainsKey( attrValue ) == true ) {
                        virtualGood = virtualGoods[ attrValue ];
                        isKnownGood = true;
                    } else {
						// setup gameobject for this new good
						goodGO = new GameObject();
						goodGO.transform.parent = transform;
					
						// attach the right VirtualGood type..
						XmlAttribute attrType = goodNode.Attributes[ "type" ];
						if( attrType == null || attrType.Value == "local" ) {
							virtualGood = goodGO.AddComponent( typeof( VirtualGoodLocal )) as VirtualGood;
						} else {
							virtualGood = goodGO.AddComponent( typeof( VirtualGoodBundle )) as VirtualGood;
						}
									
	                    // configure some main variables 
	                    goodGO.name = attrValue;
	                    virtualGood.id = attrValue;
					}
				
				} else {
					Debug.LogError( "id attribute not found" );
					continue;
				}
				
                // (optional) configure if this Virtual Good is a currency (thus is tied to a FinanceManager
                XmlAttribute attrIsCurrency = goodNode.Attributes[ "isCurrency" ];
                if( attrIsCurrency != null ) {
                    virtualGood.isCurrency = System.Convert.ToBoolean( attrIsCurrency.Value );
                }
                
                // (optional) can this good convert to another virtual currency true or false
                XmlAttribute attrIsConverter = goodNode.Attributes[ "isConverter" ];
                if( attrIsConverter != null ) {
                    virtualGood.isConverter = System.Convert.ToBoolean( attrIsConverter.Value );
                }
								
				// sample through our child nodes for all relevent virtual good details
				foreach( XmlNode child in goodNode.ChildNodes ) {
					string name = child.Name;
					string data = child.InnerText;
					
					if( name == "category" ) {
						virtualGood.category = data;
					} else if( name == "subcategory" ) {
						virtualGood.subcategory = data;
					} else if( name == "nonConsumableProductId" ) {
						virtualGood.nonConsumableProductId = data;
					} else if( name == "displayName" ) {
						
						if( localizationManager != null ) {
							XmlAttribute attrTag = child.Attributes[ "tag" ];
							if( attrTag != null ) {
								int tag = System.Convert.ToInt32( attrTag.Value );
								data = localizationManager.Get( tag );
							}
						}
						
						virtualGood.displayName = data;
					} else if( name == "description" ) {
						if( localizationManager != null ) {
							XmlAttribute attrTag = child.Attributes[ "tag" ];
							if( attrTag != null ) {
								int tag = System.Convert.ToInt32( attrTag.Value );
								data = localizationManager.Get( tag );
							}
						}
						
						virtualGood.description = data;
					} else if( name == "appearsInStore" ) {
						virtualGood.appearsInStore = System.Convert.ToBoolean( data );
					} else if( name == "persist" ) {
						virtualGood.persist = System.Convert.ToBoolean( data );
					} else if( name == "consumable" ) {
						virtualGood.consumable = System.Convert.ToBoolean( data );
					} else if( name == "consumeImmediately" ) {
						virtualGood.consumeImmediately = System.Convert.ToBoolean( data );
					} else if( name == "initiallyUnlocked" ) {
						virtualGood.initiallyUnlocked = System.Convert.ToBoolean( data );
					} else if( name == "initialQuantity" ) {
						virtualGood.initialQuantity = System.Convert.ToInt32( data );
					} else if( name == "maxQuantity" ) {
						virtualGood.maxQuantity = System.Convert.ToInt32( data );
					} else if( name == "lifetimeQuantity" ) {
						virtualGood.lifetimeQuantity = System.Convert.ToInt32( data );
					} else if( name == "purchaseQuantity" ) {
						virtualGood.purchaseQuantity = System.Convert.ToInt32( data );
					} else if( name == "bonusQuantity" ) {
						virtualGood.bonusQuantity = System.Convert.ToInt32( data );
					} else if( name == "showIfPurchased" ) {
						virtualGood.showIfPurchased = System.Convert.ToBoolean( data );
					} else if( name == "data" ) {
						virtualGood.data = data;
					} else if( name == "sortOrder" ) {
						virtualGood.sortOrder = System.Convert.ToInt32( data );
					} else if( name == "requires" ) {
                        string[] components = data.Split( ',' );
                        virtualGood.requirements = new List<VirtualGood.Requirement>( 1 );
                        
                        foreach( string component in components ) {
                            string[] pair = component.Split( ':' );
                            if( pair.Length > 0 ) {
                                VirtualGood.Requirement requirement = new VirtualGood.Requirement();
                                requirement.goodId = pair[ 0 ];
                                if( pair.Length == 2 ) {
                                    requirement.goodQuantity = System.Convert.ToInt32( pair[ 1 ] );
                                } else {
                                    requirement.goodQuantity = 1;
                                }
                                
                                virtualGood.requirements.Add( requirement );
                            }
                        }
					} else if( name == "freegoods" ) {
                        string[] components = data.Split( ',' );
                        virtualGood.freeGoods = new List<VirtualGood.FreeGood>( 1 );
                        
						foreach( string component in components ) {
                            string[] pair = component.Split( ':' );
                            if( pair.Length > 0 ) {
                                VirtualGood.FreeGood freeGood = new VirtualGood.FreeGood();
                                freeGood.id = pair[ 0 ];
                                if( pair.Length == 2 ) {
                                    freeGood.quantity = System.Convert.ToInt32( pair[ 1 ] );
                                } else {
                                    freeGood.quantity = 1;
                                }
                                
                                virtualGood.freeGoods.Add( freeGood );
                            }
						}
					} else if( name == "prices" ) {
                        if( virtualGood.prices == null ) {
                            virtualGood.prices = new List<VirtualGoodsFramework.Price>( 2 );
                        }
                        
                        foreach( XmlNode pricesChild in child.ChildNodes ) {
                            if( pricesChild.Name == "price" ) {
    							Price price = null;
                                bool isNewPrice = true;

                                // the currency picks the price that the cost and quantity go to, wherever the block lists it
                                XmlNode currencyNode = pricesChild[ "currency" ];
                                if( currencyNode != null ) {
                                    pricesChild.PrependChild( currencyNode );
                                }

                                foreach( XmlNode priceChildNode in pricesChild.ChildNodes ) {
                                    string priceChildName = priceChildNode.Name;
                                    string priceChildData = priceChildNode.InnerText;

                                    if( priceChildName == "currency" ) {
										// test we don't already have an instance of this conversion on hand
										foreach( VirtualGoodsFramework.Price existingPrice in virtualGood.prices ) {
											if( existingPrice.currency == priceChildData ) {
												price = existingPrice;
                                                isNewPrice = false;
												break;
											}
										}

										// check we didn't find an existing conversion by this name
										if( price == null ) {
											price = new VirtualGoodsFramework.Price();
										}
										
                                        price.currency = priceChildData;
                                    } else if( priceChildName == "cost" ) {
                                        price.cost = System.Convert.ToInt32( priceChildData ); 
                                    } else if( priceChildName == "quantity" ) {
                                        price.quanity = System.Convert.ToInt32( priceChildData );
                                    } else if( Application.isEditor ) {
                                        Debug.LogError( "invalid XML in <prices> block: " + priceChildName );
                                    }
                                }
                                
								if( isNewPrice == true ) {
									virtualGood.prices.Add( price );
								}
                            } else if( Application.isEditor ) {
                                Debug.LogError( "invalid XML in <prices> block" );
                            }
                        }
                        
                    } else if( name == "startAutoAcquisition" ) {
						virtualGood.startAutoAquisition = (VirtualGood.StartAutoAquisition) System.Enum.Parse( typeof( VirtualGood.StartAutoAquisition ), data );
					} else if( name == "acquisitionUnit" ) {
						virtualGood.acquisitionUnit = (VirtualGood.AcquisitionUnit) System.Enum.Parse( typeof( VirtualGood.AcquisitionUnit ), data );
					} else if( name == "acquisitionInterval" ) {
						virtualGood.acquisitionInterval = System.Convert.ToSingle( data );
					} else if( name == "autoAcquisitionAmount" ) {
						virtualGood.autoAcquisitionAmount = System.Convert.ToInt32( data );
					} else if( name == "resources" && virtualGood as VirtualGoodLocal != null ) {
                        VirtualGoodLocal local = (VirtualGoodLocal) virtualGood;
                        
                        // setup our resources
                        local.resources = new List<LocalResource>( 2 );
						foreach( XmlNode resourcesChild in child.ChildNodes ) {
							if( resourcesChild.Name == "resource" ) {
                                LocalResource localResource = new LocalResource();

                                foreach( XmlNode resourceChildNode in resourcesChild.ChildNodes ) {
                                    string resourceChildName = resourceChildNode.Name;
                                    string resourceChildData = resourceChildNode.InnerText;

                                    if( resourceChildName == "name" ) {
                                        localResource.name = resourceChildData;
									} else if( resourceChildName == "path" ) {
                                        localResource.resourcePath = resourceChildData;
                                    } else if( resourceChildName == "type" ) {
                                        localResource.resourceType = (LocalResource.ResourceType) System.Enum.Parse( typeof( LocalResource.ResourceType ), resourceChildData );
                                    } else if( Application.isEditor ) {
                                        Debug.LogError( "invalid XML in <resources> block" );
                                    }
                                }
                                
                                // add another resource to this virtual good...
                                local.resources.Add( localResource );
							} else if( Application.isEditor && !resourcesChild.Name.StartsWith( "#" ) ) {
								Debug.LogError( "invalid XML in <resources> block" );
							}
                        }
					} else if( Application.isEditor ) {
						Debug.LogWarning( "invalid data type in VGF xml: " + name );
					}
				}
				
				// calculate quantity for string replacements
				int totalGivenItems = virtualGood.bonusQuantity + virtualGood.purchaseQuantity;
				
				// if we have a price attached, get the number of free items in that instead for replacing in strings
				if( virtualGood.prices != null && virtualGood.prices.Count > 0 ) {
					totalGivenItems += virtualGood.prices[ 0 ].quanity;
				}
				
				// looking to apply a replacement string code for dynamic text fields
				virtualGood.displayName = virtualGood.displayName.Replace( "${quantity}", totalGivenItems.ToString() );
				virtualGood.description = virtualGood.description.Replace( "${quantity}", totalGivenItems.ToString() );
				
				if( isKnownGood == false ) {
					AddVirtualGood( virtualGood );
				}
				
				virtualGood.Reset();
				virtualGood.Load();
			}
			
			// check to see if we're supposed to update from a remote file or not..
			if( permitOnlinePatch ) {
				XmlNodeList patchNodes = doc.GetElementsByTagName( "patch" );
				foreach( XmlNode patchNode in patchNodes ) {
					XmlAttribute attrUrl = patchNode.Attributes[ "url" ];
					if( attrUrl != null ) {
						patchAvailable = true;
						StartCoroutine( _UpdateFromRemoteData( attrUrl.Value ));
					}
				}
			}
        } catch( XmlException e ) {
            Debug.LogWarning( e.Message );
		} finally {
			txt.Close();
		}

        return patchAvailable;
    }

	//================================
	// 
	public void LoadFromLocal() {
		foreach( VirtualCurrency vc in currencies ) {
			vc.Load();
		}
		
		autoSavingEnabled = autoSaveToLocal;
		
		if( autoSavingEnabled )	{
			CancelInvoke( "SaveToLocal" );
			InvokeRepeating( "SaveToLocal", autoSaveInterval, autoSaveInterval );
		}
	}
	
	//================================
	// 
	public void SaveToLocal() {
		if( !autoSavingEnabled ) {
			CancelInvoke( "SaveToLocal" );
		}
		
		foreach( VirtualCurrency vc in currencies ) {
			vc.Save();
		}
		
		if( virtualGoods != null ) {
	        foreach( VirtualGood vg in virtualGoods.Values ) {
				vg.Save();
	        }
		}
	}
	
	//================================
	void OnApplicationPause() {
		if( saveOnApplicationPause ) {
			SaveToLocal();
		}
	}
	
	//================================
	void OnApplicationQuit() {
		if( saveOnApplicationQuit ) {
			SaveToLocal();
		}
	}
    
    //================================
    // 
    public bool InitFromAppStore() {
        // check to see if our app store initializer is setup and ready to be used
        if( Application.platform == RuntimePlatform.Android ) {
            IABAndroidManager.billingSupportedEvent += HandleIABAndroidManagerBillingSupportedEvent;
            IABAndroid.init( androidPublicKey );
            
			foreach( VirtualCurrencyProduct product in currencyProducts ) {
				product.clearedForSale = true;
			}
			
			foreach( NonConsumableProduct product in nonConsumableProducts ) {
				product.clearedForSale = true;
			}
			
			foreach( ConsumableProduct product in consumableProducts ) {
				product.clearedForSale = true;
			}
            return true;
        } else if( Application.isEditor ) {
			// for testing in the editor
			foreach( VirtualCurrencyProduct product in currencyProducts ) {
				product.clearedForSale = true;
			}
			
			foreach( NonConsumableProduct product in nonConsumableProducts ) {
				product.clearedForSale = true;
			}
			
			foreach( ConsumableProduct product in consumableProducts ) {
				product.clearedForSale = true;
			}
		}
        
        return false;
    }
    
    //================================
    // 
    private void HandleIABAndroidManagerBillingSupportedEvent( bool billingAvailable ) {
        IsBillingAvailable = billingAvailable;
        
        if( Debug.isDebugBuild ) {
            Debug.Log( "Is billing available: " + billingAvailable );
        }
        
        if( OnInitializedAppStoreDone != null ) {
            OnInitializedAppStoreDone();
        }
    }
    
    //================================
    // 
    public bool IsBillingAvailable {
        get { return isBillingAvailable; }
        set { isBillingAvailable = value; }
    }
    
    //=================================
    // 
    public void AddVirtualGood( VirtualGood virtualGood ) {
        if( virtualGoods == null ) {
            virtualGoods = new Dictionary<string, VirtualGood>( 16 );
        }
        
        if( virtualGoods.ContainsKey( virtualGood.id ) == false ) {
            virtualGoods.Add( virtualGood.id, virtualGood );
            virtualGood.Manager = this;
        } else {
            Debug.LogError( "virtual good by this id already register with manager: " + virtualGood.id );
        }
    }
    
    //================================
    // 
    public void RemoveVirtualGoodById( string id ) {
        if( virtualGoods == null ) {
            return;
        }
        
        if( virtualGoods.ContainsKey( id ) == true ) {
            virtualGoods.Remove( id );
        }
    }
    
	//================================
	// 
	public VirtualCurrency FindCurrencyByName( string name ) {
		foreach( VirtualCurrency vc in currencies ) {
			if( vc.name == name ) {
				return vc;
			}
		}
		
		return null;
	}
	
    //================================
    // 
    public VirtualCurrencyProduct FindCurrencyProductById( string id ) {
        foreach( VirtualCurrencyProduct vcp in currencyProducts ) {
            if( vcp.productId == id ) {
                return vcp;
            }
        }
        
        return null;
    }
    
    //================================
    // 
    public bool IsNonConsumable( string id ) {
        return FindNonConsumableProductById( id ) == null ? false : true;
    }
    
    //================================
    // 
    public NonConsumableProduct FindNonConsumableProductById( string id ) {
        foreach( NonConsumableProduct ncp in nonConsumableProducts ) {
            if( ncp.productId == id ) {
                return ncp;
            }
        }
        
        return null;
    }
    
    //================================
    // 
    public ConsumableProduct FindConsumableProductById( string id ) {
        foreach( ConsumableProduct cp in consumableProducts ) {
            if( cp.productId == id ) {
                return cp;
            }
        }
        
        return null;
    }

	//==============================================
	// loop through our avilable conversions and return the with the matching name
	public VirtualCurrencyConversion FindConversionByName( string name ) {
		foreach( VirtualCurrencyConversion vcc in conversions ) {
			if( vcc.name == name ) {
				return vcc;
			}
		}

		return null;
	}
	
	//================================
	// returns a VirtualCurrencyConversion list of all the conversions relevent to a particular currency..
	public List<VirtualCurrencyConversion> FindConversionsForCurrency( string name ) {
		List<VirtualCurrencyConversion> conversionsForCurrency = new List<VirtualCurrencyConversion>( 4 ); // assume up to 4...
		
		foreach( VirtualCurrencyConversion vcc in conversions ) {
			if( vcc.fromCurrency == name ) {
				conversionsForCurrency.Add( vcc );
			}
		}
		
		return conversionsForCurrency;
	}
	
    //================================
    // 
    public VirtualGood FindGoodByName( string name ) {
        if( virtualGoods != null ) {
            if( virtualGoods.ContainsKey( name ) == true ) {
                return virtualGoods[ name ]; 
            }
        }
		
        return null;
    }

	//================================
	// returns a system resource found on the virtualGoodName by its resourceName
	public object FindResourceByName( string virtualGoodName, string resourceName ) {
		VirtualGood vg = FindGoodByName( virtualGoodName );
		if( vg != null ) {
			return vg.GetResourceByName( resourceName );
		}
		
		return null;
	}
    
	//================================
	// returns a system data resource found on the virtualGoodName by its resourceName
	public string FindDataResourceByName( string virtualGoodName, string resourceName ) {
		VirtualGood vg = FindGoodByName( virtualGoodName );
		if( vg != null ) {
			return vg.GetDataResourceByName( resourceName );
		}

		return string.Empty;
	}
	
    //================================
    // 
    public void ResetVirtualGoods() {
        // aquire all virtual goods in the game
        foreach( VirtualGood vg in gameObject.GetComponentsInChildren( typeof( VirtualGood ))) {
            vg.Reset();
			vg.Save();
        }
    }
    
	//================================
	// returns the GameObject that is attached to (a resource of) a particular virtual good
	public GameObject FindGameObjectResourceByName( string virtualGoodName, string resourceName ) {
		VirtualGood vg = FindGoodByName( virtualGoodName );
		if( vg != null ) {
			return vg.GetGameObjectResourceByName( resourceName );
		}
		
        if( Application.isEditor ) {
            Debug.LogError( "unable to locate virtual good by name: " + virtualGoodName );
        }
		return null;
	}
	
	//================================
	// returns the Texture2D instance that is attached to (a resource of) a particular virtual good
	public Texture2D FindTexture2DResourceByName( string virtualGoodName, string resourceName ) {
		VirtualGood vg = FindGoodByName( virtualGoodName );
		if( vg != null ) {
			return vg.GetTexture2DResourceByName( resourceName );
		}
		
        if( Application.isEditor ) {
            Debug.LogError( "unable to locate virtual good by name: " + virtualGoodName );
        }
		return null;
	}

	//================================
	// returns a collection of VirtualGood instances as found by a matching category string.
	public List<VirtualGood> FindGoodsByCategory( string category, bool ignoreWhenNoInventory ) {
		List<VirtualGood> goods = new List<VirtualGood>( 16 );
		
		if( virtualGoods != null ) {
	        foreach( VirtualGood good in virtualGoods.Values ) {
				if( good.enabled && good.category == category ) {
                    if( !ignoreWhenNoInventory || (ignoreWhenNoInventory && good.quantity > 0) ) {
						goods.Add( good );
                    }
				}
	        }
		}

        goods.Sort();
		return goods;
	}
	
	//================================
	// returns a collection of VirtualGood instances as found by a matching subcategory string.
	public List<VirtualGood> FindGoodsBySubcategory( string subcategory, bool ignoreWhenNoInventory ) {
		List<VirtualGood> goods = new List<VirtualGood>( 16 );

		if( virtualGoods != null ) {
	        foreach( VirtualGood good in virtualGoods.Values ) {
				if( good.enabled && good.subcategory == subcategory ) {
                    if( !ignoreWhenNoInventory || (ignoreWhenNoInventory && good.quantity > 0) ) {
						goods.Add( good );
                    }
				}
	        }
		}		

        goods.Sort();
		return goods;
	}
	
	//================================
	// 
    public void StartAutoAcquire( string name ) {
        VirtualCurrency vc = FindCurrencyByName( name );
        if( vc != null ) {
            vc.StartAutoAcquire();
        }
    }
    
    //===============================================
    // when we make all currecy products free during testing or development
    public bool CurrencyProductsForFree {
        get { return currencyProductsForFree; }
        set { currencyProductsForFree = value; }
    }
    
	//================================
	// 
	public void RestorePreviousPurchases() {
		if( !Application.isEditor ) {
            // restored purchases come back as purchase successes: until the restore ends, the restore handler takes them
            // in place of the purchase handler
            EndRestore();
            IABAndroidManager.purchaseSucceededEvent -= HandleIABAndroidManagerpurchaseSucceededEvent;
            IABAndroidManager.purchaseSucceededEvent += HandleIABAndroidManagerpurchaseRestoreSucceededEvent;
            IABAndroidManager.transactionsRestoredEvent += HandleIABAndroidManagertransactionsRestoredEvent;
            IABAndroidManager.transactionRestoreFailedEvent += HandleIABAndroidManagertransactionRestoreFailedEvent;
            IABAndroid.restoreTransactions();
		}
	}
	
    //==================================================================
    // 
    // the restore is over: purchase successes go to the purchase handler again, once
    private void EndRestore() {
        IABAndroidManager.purchaseSucceededEvent -= HandleIABAndroidManagerpurchaseRestoreSucceededEvent;
        IABAndroidManager.transactionsRestoredEvent -= HandleIABAndroidManagertransactionsRestoredEvent;
        IABAndroidManager.transactionRestoreFailedEvent -= HandleIABAndroidManagertransactionRestoreFailedEvent;
        IABAndroidManager.purchaseSucceededEvent -= HandleIABAndroidManagerpurchaseSucceededEvent;
        IABAndroidManager.purchaseSucceededEvent += HandleIABAndroidManagerpurchaseSucceededEvent;
    }

    //==================================================================
    // 
    // special case where encounter price for non-consumable is 'cost-free' and in app store the transaction is OK, but wont come back
    // with a proper productPurchaseSuccess event. When restoring all transactions, this event will come back.
    private void HandleIABAndroidManagerpurchaseRestoreSucceededEvent( string productId, string developerPayload ) {
        RestoreNonConsumableProduct( productId );
        
        if( OnPurchaseRestoreSuccessful != null ) {
            OnPurchaseRestoreSuccessful( productId );
        }
    }

    //==============================================
    // 
    private void HandleIABAndroidManagertransactionsRestoredEvent() {
        EndRestore();
        if( OnRestoreTransactionsFinished != null ) {
            OnRestoreTransactionsFinished();
        }
    }

    //==================================================================
    // 
    void HandleIABAndroidManagertransactionRestoreFailedEvent( string error ) {
        EndRestore();
        if( OnRestoreTransactionsFailed != null ) {
            OnRestoreTransactionsFailed( error );
        }
    }

    //===================================================
    // 
    // handles a non-consumable accepting results back from the payment processor
    public bool PurchaseNonConsumableProduct( string productId ) {
        if( Debug.isDebugBuild ) {
            Debug.Log( "Purchasing non-consumable product: " + productId );
        }
        
        if( isBillingAvailable == false ) {
            return true;
        }

        if( Application.isEditor ) {
            if( purchaseFacilitator != null ) {
                purchaseFacilitator.Purchase( productId, 1 );
            }
        } else {
            IABAndroid.purchaseProduct( productId );
		}

		return false;
    }

    //===================================================
    // 
    // handles a consumable accepting results back from the payment processor
    public bool PurchaseConsumableProduct( string productId ) {
        if( Debug.isDebugBuild ) {
            Debug.Log( "Purchasing consumable product: " + productId );
        }
        
        if( isBillingAvailable == false ) {
            return true;
        }
        
        if( Application.isEditor ) {
            if( purchaseFacilitator != null ) {
                purchaseFacilitator.Purchase( productId, 1 );
            }
        } else {
            IABAndroid.purchaseProduct( productId );
		}
		
		return false;
    }
    
    //===================================================
    // 
    // restores a product by completing its purchase
    public void RestoreNonConsumableProduct( string productId ) {
        CompletePurchase( productId, string.Empty, 1 );
    }
    
    //===================================================
    // 
    // handles a currency accepting results back from the payment processor
    public bool PurchaseCurrency( string productId ) {
        if( Debug.isDebugBuild ) {
            Debug.Log( "Purchasing currency: " + productId );
        }

        // check to see if we want free currency items..
        foreach( VirtualCurrencyProduct vcp in currencyProducts ) {
            if( vcp.productId == productId ) {
                VirtualCurrency vc = FindCurrencyByName( vcp.currencyName );
                
                if( currencyProductsForFree || vc.maxPermittedForFree == -1 ) {
                    if( Debug.isDebugBuild ) {
                        Debug.Log( "giving currency for free: " + productId );
                    }
                    
                    int total = vcp.quantity;
                    
                    VirtualGood good = FindGoodByName( vcp.productId );
                    if( good != null ) {
                        total += good.bonusQuantity;
                    }
                    
                    // add the amount of currency to the system
                    vc.Award( total );
                    return true;
                }
                
                break;
            }
        }
        
        
        if( isBillingAvailable == false ) {
            return true;
        }
        
        if( Application.isEditor ) {
            if( purchaseFacilitator != null ) {
                purchaseFacilitator.Purchase( productId, 1 );
            }
        } else {
            IABAndroid.purchaseProduct( productId );
		}
		
		return false;
    }
    
    //===================================================
    // 
	private void HandleIABAndroidManagerpurchaseSucceededEvent( string productId, string developerPayload ) {
        if( Debug.isDebugBuild ) {
            if( productId == "android.test.purchased" ) {
                CompletePurchase( "hh2_muffins_pack1_android", string.Empty, 1 );
            } else {
                CompletePurchase( productId, string.Empty, 1 );
            }
        } else {
            CompletePurchase( productId, string.Empty, 1 );
        }
        
        if( OnPurchaseSuccessful != null ) {
            OnPurchaseSuccessful( productId, string.Empty, 1 );
        }
		
	}
	
    //===================================================
	private void HandleIABAndroidManagerpurchaseFailedEvent( string error, string developerPayload ) {
        if( OnPurchaseFailed != null ) {
            OnPurchaseFailed( error, string.Empty, 1 );
        }
	}
	
    //===================================================
	private void HandleIABAndroidManagerpurchaseCancelledEvent( string error, string developerPayload ) {
        if( OnPurchaseCancelled != null ) {
            OnPurchaseCancelled( error, string.Empty, 1 );
        }
	}
    
    //============================================================
    // handles a successful purchase, message can be manipulated for specific products..
    private void HandlePurchaseSuccess( string productIdentifier, string message ) {
        CompletePurchase( productIdentifier, message, 1 );
    }
	
    //============================================================
    // called when all transaction receipts are verified and it is time to apply goods
	private void CompletePurchase( string productIdentifier, string receipt, int quantity ) {
        foreach( VirtualCurrencyProduct vcp in currencyProducts ) {
            if( vcp.productId == productIdentifier ) {
                // apply virtual currency, for x amount of product purchased
                VirtualCurrency vc = FindCurrencyByName( vcp.currencyName );
                int total = vcp.quantity * quantity;
                
                // check to see if we need to send any bonus products along.
                VirtualGood good = FindGoodByName( vcp.productId );
                if( good != null ) {
                    total += good.bonusQuantity;
                }
                
                // add the amount of currency to the system
                vc.Award( total );
                
                if( OnCurrencyPurchased != null ) {
                    OnCurrencyPurchased( vc, total );
                }
                
                // log our purchase success event
                if( analyticsFacilitator != null ) {
                    Hashtable eventData = new Hashtable();
                    eventData.Add( AEVT_KEY_PRODUCT, productIdentifier );
                    eventData.Add( AEVT_KEY_CURRENCY, vcp.currencyName );
                    eventData.Add( AEVT_KEY_QUANTITY, total.ToString() );
                    analyticsFacilitator.LogEvent( AEVT_CURRENCY_PURCHASE, eventData );
                }

                return;   
            }
        }
        
        foreach( NonConsumableProduct ncp in nonConsumableProducts ) {
            if( ncp.productId == productIdentifier ) {
                VirtualGood vg = FindGoodByName( ncp.goodId );
                
                if( vg != null ) {
                    vg.Give( 1 ); // seems legit
                }
               
                // log our purchase success event
                if( analyticsFacilitator != null ) {
                    Hashtable eventData = new Hashtable();
                    eventData.Add( AEVT_KEY_PRODUCT, productIdentifier );
                    analyticsFacilitator.LogEvent( AEVT_NONCONSUMABLE_PURCHASE, eventData );
                }
                
                return;
            }
        }

        foreach( ConsumableProduct cp in consumableProducts ) {
            if( cp.productId == productIdentifier ) {
                if( cp.isMulti == true ) {
                    // keep sync'ed with the corresponding goodIds in quantity
                    string[] vgs = cp.goodId.Split( ',' );
                    string[] q =  cp.quantity.Split( ',' );
                    
                    for( int i = 0; i < vgs.Length; ++i ) {
                        VirtualGood vg = FindGoodByName( vgs[ i ] );
                        if( vg != null ) {
                            vg.Give( System.Convert.ToInt32( q[ i ] ) );
                        }
                    }
                } else {
                    VirtualGood vg = FindGoodByName( cp.goodId );
                    if( vg != null ) {
                        vg.Give( System.Convert.ToInt32( cp.quantity ) );
                    }
                }
                
                // log our purchase success event
                if( analyticsFacilitator != null ) {
                    Hashtable eventData = new Hashtable();
                    eventData.Add( AEVT_KEY_PRODUCT, productIdentifier );
                    analyticsFacilitator.LogEvent( AEVT_CONSUMABLE_PURCHASE, eventData );
                }
                
                return;
            }
        }
	}
    
    //============================================================
    // 
    void Update() {
        // step auto-acquisition on all currencies
        foreach( VirtualCurrency vc in currencies ) {
            vc.StepAutoAcquisition();
        }
        
        // step auto-acquisition on all good
        if( virtualGoods != null ) {
            foreach( VirtualGood vg in virtualGoods.Values ) {
                vg.StepAutoAcquisition();
            }
        }
    }
}
