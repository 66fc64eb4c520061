using IO.Swagger.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A singleton class that holds relevant data that is fetched from the Genie server upon loading the Genie App.
/// This contains a set of <see cref="IDataSet"/> object that are collections of key > object pairs. These are classes that
/// inherit from the Swagger.Model objects like <see cref="Manufacturer"/> and <see cref="Brand"/>.
/// Data is fetched asynchronously from the server, and once retrieved, each dataset is available for retrieval in a dictionary accessed by a
/// string key. (see <see cref="MANUFACTURERS"/>, <see cref="BRANDS"/>, <see cref="COLLECTIONS"/>, <see cref="TILEPATTERNS"/> and <see cref="SUBSTANCECONFIGS"/>).
/// When loaded, this class will fire an event (OnLibraryRefreshed) that indicates that data is available. At this point each server-fed dataset
/// is available for retrieval via units that can be synchronously given a string key and called a full in-memory representation of the object in question.
/// 
/// THis includes 
/// - <see cref="Manufacturer"/>  -- key <see cref="MANUFACTURERS"/>
/// - <see cref="Brand"/>         --key <see cref="BRANDS"/>
/// - <see cref="Collection"/>    --key <see cref="COLLECTIONS"/>
/// - <see cref="TilePattern"/>   --key <see cref="TILEPATTERNS"/>
/// - <see cref="SubstanceConfig"/> --key <see cref="SUBSTANCECONFIGS"/>
/// 
/// GenieDataLibrary also holds a collection of objects (<see cref="GenieDataLibrary.GetFavoriteProducts"/>) that is the user's 'Favorites' - the array of products selected
/// by the user for later quick access in the app.
/// </summary>
public class GenieDataLibrary : Singleton<GenieDataLibrary>, IDataLibrary, IAppClientProvider
{
    public delegate void ApplicationClientRefreshedDelegate(AppClient client);
    public static ApplicationClientRefreshedDelegate OnAppClientRefreshed;

    [Serializable]
    public class DefaultTreatmentDefinitions
    {
        public List<ClientSideSurfaceTreatmentDefinition> SurfaceDefaults;
        public List<ClientSideRoomObjectDefinition> RoomObjectDefaults;
    }

    public DefaultTreatmentDefinitions TreatmentDefinitions;

    protected GenieDataLibrary()
    {
    }

    #region Internal_Data_Set_Retrieval

    protected double lastRefreshTimeSinceUTCSeconds = 0;

    // THe state of the library
    protected DataLibraryState state;

    // A sort of u-load and save mechanism
    protected ModelCache modelCache = null;

    // The dictionary of all DataSets
    protected Dictionary<string, IDataSet> serverDataSets = null;

    // Modifiable data sets
    protected ModifiableDataSet<DesignInspiration, DesignInspirationsListAPIResult> favoriteInspirations = null;
    protected ModifiableDataSet<Product, ProductsListAPIResult> favoriteProducts = null;

    // Local Data Sets
    protected ClientSideOnlySurfaceTreatments defaultTreatments = null;
    protected ClientSideOnlyRoomObjectDefinitions defaultRoomObjectDefinitons = null;

    // A readonly Modifiable Dataset
    protected ModifiableDataSet<Product, ProductsListAPIResult> productCache = null;

    // THe required keys. This class will ensure that theses are fetched
    protected List<string> requiredKeys = null;

    #endregion

    #region Private_Definitions

    private ConcreteAppClientProvider appClientProvider;
    private List<GeometryDefinition> defaultCounterGeometryDefinitions = null;
    protected List<string> initialFavorites = new List<string>();
    private ProductFilter countersFilter = new ProductFilter(
        new List<ProductCategory.Category>() { ProductCategory.Category.Counter, ProductCategory.Category.Arearug }, 
        null, 
        null, 
        null,
        null);

    private const string NULL_TREATMENT_ID = "DT-Tile-SurfTreatment-NoMaterialTile";

    protected SurfaceTreatmentApplication nullTreatmentApplication = null;

    #endregion

    #region Public_Absracters

    public ModelCache ModelCache
    {
        get
        {
            if (this.modelCache == null)
            {
                // Created on first access and kept for the lifetime of the library.
                this.modelCache = new ModelCache(this);
            }

            return this.modelCache;
        }
    }

    protected Dictionary<string, List<ClientSideSurfaceTreatmentDefinition>> ClientDefaultDefinitions
    {
        get
        {
            // A new dictionary is built on every read. It is empty when TreatmentDefinitions is
            // unset. It may also hold a null list if SurfaceDefaults was never filled in.
            var retVal = new Dictionary<string, List<ClientSideSurfaceTreatmentDefinition>>();
            if (TreatmentDefinitions != null)
            {
                retVal.Add(SURFACE_DEFAULTS_PREFIX, TreatmentDefinitions.SurfaceDefaults);
            }

            return retVal;
        }
    }

    protected Dictionary<string, List<ClientSideRoomObjectDefinition>> ClientDefaultRoomObjectDefinitions
    {
        get
        {
            var retVal = new Dictionary<string, List<ClientSideRoomObjectDefinition>>();
            if (TreatmentDefinitions != null)
            {
                retVal.Add(ROOM_OBJECT_DEFAULTS_PREFIX, TreatmentDefinitions.RoomObjectDefaults);
            }

            return retVal;
        }
    }

    protected double MinRefreshDelay
    {
        get
        {
            //don't refresh in editor - 
            if (UnityEngine.Application.isEditor)
            {
                // In the editor the elapsed time can never exceed double.MaxValue, so
                // OnApplicationFocus never triggers a refresh there.
                return double.MaxValue;
            }
            else
            {
                return MIN_REFRESH_DELAY;
            }
        }
    }

    private const string SURFACE_DEFAULTS_PREFIX = "DT-Tile";
    private const string ROOM_OBJECT_DEFAULTS_PREFIX = "DT-RoomObject";

    protected Dictionary<string, IDataSet> ServerDataSets
    {
        get
        {
            if (this.serverDataSets == null)
            {
                this.serverDataSets = new Dictionary<string, IDataSet>();
            }

            return this.serverDataSets;
        }
    }

    protected ModifiableDataSet<DesignInspiration, DesignInspirationsListAPIResult> FavoriteInspirations
    {
        get
        {
            if (this.favoriteInspirations == null)
            {
                this.favoriteInspirations = new ModifiableDataSet<DesignInspiration, DesignInspirationsListAPIResult>(
                    new EntityListAPIRequestHandler<DesignInspirationsListAPIResult>(this, "inspirations/list", null, "ids"),
                    new DesignInspirationListResultParser(),
                    null,
                    null,
                    CacheKeyForDataSet(FAVORITE_INSPIRATIONS),
                    null,
                    new DesignInspirationDeletionHandler(),
                    null
                );
            }

            return this.favoriteInspirations;
        }
    }

    protected ModifiableDataSet<Product, ProductsListAPIResult> FavoriteProducts
    {
        get
        {
            if (this.favoriteProducts == null)
            {
                this.favoriteProducts = new ModifiableDataSet<Product, ProductsListAPIResult>(
                    new EntityListAPIRequestHandler<ProductsListAPIResult>(this, "products/list", null, "ids"),
                    new ProductListResultParser(),
                    this.initialFavorites,
                    null,
                    CacheKeyForDataSet(FAVORITE_PRODUCTS),
                    null,
                    new ProductItemDeletionHandler(),
                    new ProductItemPreloader()
                );
            }

            return this.favoriteProducts;
        }
    }

    protected ClientSideOnlySurfaceTreatments DefaultTreatments
    {
        get
        {
            if (this.defaultTreatments == null)
            {
                // The default definitions are read only once, here. TreatmentDefinitions has to be
                // assigned before the first access to take effect.
                this.defaultTreatments = new ClientSideOnlySurfaceTreatments(CacheKeyForDataSet(CLIENT_ONLY_TREATMENTS), this.ClientDefaultDefinitions);
            }

            return this.defaultTreatments;
        }
    }

    protected ClientSideOnlyRoomObjectDefinitions DefaultRoomObjectDefinitons
    {
        get
        {
            if (this.defaultRoomObjectDefinitons == null)
            {
                // Same rule as DefaultTreatments: RoomObjectDefinitions is read only when this set
                // is first built.
                this.defaultRoomObjectDefinitons = new ClientSideOnlyRoomObjectDefinitions(CacheKeyForDataSet(CLIENT_ONLY_ROOM_OBJECT_DEFINITIONS), this.ClientDefaultRoomObjectDefinitions);
            }

            return this.defaultRoomObjectDefinitons;
        }
    }

    protected ModifiableDataSet<Product, ProductsListAPIResult> ProductCache
    {
        get
        {
            if (this.productCache == null)
            {
                this.productCache = new ModifiableDataSet<Product, ProductsListAPIResult>(
                    new EntityListAPIRequestHandler<ProductsListAPIResult>(this, "products/list", null, "ids"),
                    new ProductListResultParser(),
                    null,
                    null,
                    CacheKeyForDataSet(CACHED_PRODUCTS),
                    null,
                    new ProductItemDeletionHandler(),
                    null
                );
            }

            return this.productCache;
        }
    }

    protected List<string> RequiredKeys
    {
        get
        {
            if (this.requiredKeys == null)
            {
                // These sets must all be ready before the library reports Loaded. CACHED_PRODUCTS
                // and the two client-side sets are left out on purpose.
                this.requiredKeys = new List<string>()
                {
                    MANUFACTURERS, BRANDS, COLLECTIONS, TILEPATTERNS, SUBSTANCECONFIGS, FAVORITE_INSPIRATIONS, FAVORITE_PRODUCTS, DETAIL_SETS
                };
            }

            return this.requiredKeys;
        }
    }

    private ConcreteAppClientProvider AppClientProvider
    {
        get
        {
            if (this.appClientProvider == null)
            {
                // Created on first use, with its own cache key, "ds-appclient".
                this.appClientProvider = new ConcreteAppClientProvider(this, CacheKeyForDataSet("appclient"));
            }

            return this.appClientProvider;
        }
    }

    #endregion

    #region Public_API

    /// <summary>
    /// Initialize the data library - create operations to fetch resources as needed.
    /// </summary>
    public void Initialize()
    {
        // We get our client first...

        if (this.state == default(DataLibraryState))
        {
            this.state = DataLibraryState.Initializing;
            this.AppClientProvider.GetAppClient(this.OnAppClientAvailable);
        }
    }

    public void GetAppClient(System.Action<AppClient> onClientAvailable, bool force = false)
    {
        this.AppClientProvider.GetAppClient(onClientAvailable, force);
    }

    public bool HaveClient()
    {
        return this.AppClientProvider.HaveClient();
    }

    /// <summary>
    /// is the dataset fully loaded and available?
    /// </summary>
    /// <returns></returns>
    public bool IsAvailable()
    {
        // Stale counts as available because the previous data stays usable during a refresh.
        return (this.state == DataLibraryState.Loaded || this.state == DataLibraryState.Stale);
    }

    public DataLibraryState GetState()
    {
        return this.state;
    }

    public IDataSet GetDataSet(string key)
    {
        // Returns null until the first load completes, and also for a key that was never
        // registered.
        if (this.state != DataLibraryState.Loaded && this.state != DataLibraryState.Stale)
        {
            return null;
        }

        if (this.ServerDataSets.ContainsKey(key))
        {
            return this.ServerDataSets[key];
        }

        return null;
    }

    /// <summary>
    /// Get a single page of products. Note that this is not generic, and does not use the one paging request API
    /// </summary>
    /// <param name="criteria">The criteria to apply for paging</param>
    /// <param name="pageNum">The page number to access</param>
    /// <param name="pageSize">The page size</param>
    /// <returns></returns>
    public PagedDataSet<Product, ProductsAPIResult> GetProductPage(PageableProductCriteria criteria, int pageNum, int pageSize)
    {
        // A new handler and set are made on every call, and the library state is not checked. The
        // page fields are added after the criteria fields.
        var handler = new BaseAPIRequestHandler<ProductsAPIResult>(this, "products");
        var form = criteria.CriteriaToForm();
        form.AddField("page", pageNum);
        form.AddField("page_size", pageSize);
        handler.APIForm = form;
        return new PagedDataSet<Product, ProductsAPIResult>(pageNum, pageSize, handler, new ProductPagedResultParser());
    }

    public PagedDataSet<DesignInspiration, DesignInspirationsAPIResult> GetDesignInspirationPage(PageableDesignInspirationCriteria criteria, int pageNum, int pageSize)
    {
        // Same pattern as GetProductPage, using the inspirations endpoint.
        var handler = new BaseAPIRequestHandler<DesignInspirationsAPIResult>(this, "inspirations");
        var form = criteria.CriteriaToForm();
        form.AddField("page", pageNum);
        form.AddField("page_size", pageSize);
        handler.APIForm = form;
        return new PagedDataSet<DesignInspiration, DesignInspirationsAPIResult>(pageNum, pageSize, handler, new DesignInspirationPagedResultParser());
    }

    /// <summary>
    /// Called to populate the dataset collections. Each handler/sow is setup here
    /// </summary>
    private void MakeDataSets()
    {
        // Product detail definitions

        var detailSet = new ServerDataSet<ProductDetailDefinitionSet, ProductDetailDefinitionAPIResult>(
            new BaseAPIRequestHandler<ProductDetailDefinitionAPIResult>(this, "productcategorydetaildefinitions"),
            new ProductDetailDefinitionResultParser(),
            CacheKeyForDataSet(DETAIL_SETS),
            new ProductDetailDefinitionSet() { Id = "DefaultProductDetailDefinitionSet", Category = String.Empty, DetailDefinitions = null });
        // Each key can be added only once. This method must run a single time per library
        // instance.
        this.ServerDataSets.Add(DETAIL_SETS, detailSet);

        // manufacturers

        var dataSet = new ServerDataSet<Manufacturer, ManufacturersAPIResult>(
            new BaseAPIRequestHandler<ManufacturersAPIResult>(this, MANUFACTURERS), new ManufacturerResultParser(),
            CacheKeyForDataSet(MANUFACTURERS), new Manufacturer() { Id = "DefaultManufacturer", UseCustomDetails = false, FriendlyName = "DefaultManufacturer"}
        );
        this.ServerDataSets.Add(MANUFACTURERS, dataSet);

        // brands

        var dataSet2 = new ServerDataSet<Brand, BrandsAPIResult>(
            new BaseAPIRequestHandler<BrandsAPIResult>(this, BRANDS), new BrandResultParser(),
            CacheKeyForDataSet(BRANDS),
            new Brand() { FriendlyName = "Default", Id = "DefaultBrand", ManufacturerId = "None" },
            new BrandDeletionHandler());
        this.ServerDataSets.Add(BRANDS, dataSet2);

        // collections

        var dataSet3 = new ServerDataSet<Collection, CollectionsAPIResult>(
            new BaseAPIRequestHandler<CollectionsAPIResult>(this, "treatmentcollections"), new CollectionResultParser(),
            CacheKeyForDataSet(COLLECTIONS),
            new Collection() { Id = "DefaultCollection", BrandId = "None" });
        this.ServerDataSets.Add(COLLECTIONS, dataSet3);


        // substance config

        SubstanceConfig defaultSubstanceConfig = new SubstanceConfig();
        defaultSubstanceConfig.Id = "DEFAULT-SUBSTANCE-CONFIG";
        defaultSubstanceConfig.FriendlyName = defaultSubstanceConfig.Id;
        defaultSubstanceConfig.Metallic = 0.0f;
        defaultSubstanceConfig.Glossiness = 1.0f;
        defaultSubstanceConfig.HeightMapStrength = 0.0f;
        defaultSubstanceConfig.RoughnessMapStrength = 0.0f;
        defaultSubstanceConfig.NormalMapStrength = 0.0f;
        defaultSubstanceConfig.MetallicMapStrength = 0.0f;
        defaultSubstanceConfig.SeamDepth = 0.0f;
        defaultSubstanceConfig.UseNoiseForMaps = false;

        var substanceConfigs = new ServerDataSet<SubstanceConfig, SubstanceConfigsAPIResult>(
            new BaseAPIRequestHandler<SubstanceConfigsAPIResult>(this, SUBSTANCECONFIGS), new SubstanceConfigResultParser(),
            CacheKeyForDataSet(SUBSTANCECONFIGS),
            defaultSubstanceConfig,
            new SubstanceConfigDeletionHandler(),
            new SubstanceConfigItemPreloader());

        this.ServerDataSets.Add(SUBSTANCECONFIGS, substanceConfigs);

        // tile patterns

        TilePattern defaultTilePattern = new TilePattern();
        defaultTilePattern.Id = "DEFAULT-TILE-PATTERN";
        defaultTilePattern.AllowFlipX = true;
        defaultTilePattern.AllowFlipY = true;
        defaultTilePattern.LayoutStyle = 1;
        defaultTilePattern.SeamColorType = "Average";
        defaultTilePattern.SeamWidthInCm = 0.1f;

        var tilePatterns = new ServerDataSet<TilePattern, TilePatternsAPIResult>(
            new BaseAPIRequestHandler<TilePatternsAPIResult>(this, TILEPATTERNS), new TilePatternResultParser(),
            CacheKeyForDataSet(TILEPATTERNS), defaultTilePattern);
        this.ServerDataSets.Add(TILEPATTERNS, tilePatterns);

        // The favorite and cached product sets both use the products/list endpoint. Only favorites
        // is a required key, so the cache never delays the Loaded state.
        this.ServerDataSets.Add(FAVORITE_PRODUCTS, this.FavoriteProducts);
        this.ServerDataSets.Add(CACHED_PRODUCTS, this.ProductCache);
        this.ServerDataSets.Add(FAVORITE_INSPIRATIONS, this.FavoriteInspirations);

        // These datasets are provided locally
        this.ServerDataSets.Add(CLIENT_ONLY_TREATMENTS, this.DefaultTreatments);
        this.ServerDataSets.Add(CLIENT_ONLY_ROOM_OBJECT_DEFINITIONS, this.DefaultRoomObjectDefinitons);
    }

    const string FAVORITE_INSPIRATIONS = "favorite_dis";
    const string MANUFACTURERS = "manufacturers";
    const string BRANDS = "brands";
    const string COLLECTIONS = "collections";
    const string TILEPATTERNS = "tilepatterns";
    const string SUBSTANCECONFIGS = "substanceconfigs";
    const string CLIENT_ONLY_TREATMENTS = "client_side_defaults";
    const string CLIENT_ONLY_ROOM_OBJECT_DEFINITIONS = "client_side_room_object_defaults";
    const string CACHED_PRODUCTS = "cached_products";
    const string FAVORITE_PRODUCTS = "favorite_products";
    const string DETAIL_SETS = "detail_sets";

    private string CacheKeyForDataSet(string setKey)
    {
        // Prefixes the set key to keep cache entries apart, e.g. "brands" becomes "ds-brands".
        return DATA_SET_CACHE_PREFIX + setKey;
    }

    const string DATA_SET_CACHE_PREFIX = "ds-";

    /// <summary>
    /// Request the appropriate updates
    /// </summary>
    private void UpdateDataSets()
    {
        // MakeDataSets runs only on the first update. Dictionary.Add throws on a duplicate key, so
        // building the sets a second time would fail.
        if (this.ServerDataSets.Count == 0)
        {
            this.MakeDataSets();
        }

        // The timestamp is taken when the fetch is requested, not when it completes. The focus
        // check therefore measures from the start of the last refresh.
        lastRefreshTimeSinceUTCSeconds = UTCSeconds();

        foreach (KeyValuePair<string, IDataSet> item in this.ServerDataSets)
        {
            item.Value.Fetch(this.HandleSetAvailable, true);
        }
    }

    private const double REFRESH_DELAY_SECONDS = 30 * 60;

    private const double MIN_REFRESH_DELAY = 1 * 60;

    public static UnityEvent OnLibraryRefreshed = new UnityEvent();

    /// <summary>
    ///  Callback for datasets that are available - we'll keep checking
    /// until all are fetched and available...
    /// and we can claim that this source is loaded
    /// </summary>
    private void HandleSetAvailable(IDataSet dataSet)
    {
        // We don't do anything until we get our first clearly-labeled state change
        if (this.state == DataLibraryState.Loading || this.state == DataLibraryState.Stale)
        {
            bool allLoaded = true;

            // Check all datasets until we get one that is still being reloaded, and if so, exit, or until we've done them all
            foreach (var key in this.RequiredKeys)
            {
                IDataSet set = null;
                // A required key with no registered set is skipped, so it counts as ready. Sets
                // outside RequiredKeys, such as the product cache and the client-side sets, never
                // hold back the Loaded state.
                if (this.ServerDataSets.TryGetValue(key, out set))
                {
                    if (!this.CheckSetReadiness(set))
                    {
                        allLoaded = false;
                        break;
                    }
                }
            }

            if (allLoaded)
            {
                this.state = DataLibraryState.Loaded;
                GenieDataLibrary.OnLibraryRefreshed.Invoke();
            }
        }
    }

    internal ProductDetailDefinitionSet GetProductDetailSet(string Category)
    {
        // There is no availability check here. Before MakeDataSets runs, the indexer throws
        // KeyNotFoundException. A category with no matching set returns null.
        return this.ServerDataSets[DETAIL_SETS].List<ProductDetailDefinitionSet>().FirstOrDefault(X => (X.Category == Category));
    }

    /// <summary>
    /// Helper to make code easier to read
    /// </summary>
    /// <param name="theSet"></param>
    /// <returns></returns>
    private bool CheckSetReadiness(IDataSet theSet)
    {
        // If THIS library is loading, or this library is stale and refreshing, we need to wait for
        // an ALLClear on this set. We do that when it is marked as available -- note that it might still be in the process of refreshing at this point
        if (this.state == DataLibraryState.Loading)
        {
            return (theSet.IsAvailable());
        }
        else
        {
            return (!theSet.IsReloading());
        }
    }

    /// <summary>
    /// Utility method to get seconds
    /// </summary>
    /// <returns></returns>
    private double UTCSeconds()
    {
        // DateTime.Subtract ignores DateTimeKind, so this local time minus the epoch is not strict
        // UTC. The value is only compared with earlier results of this same method, so only
        // differences matter: two calls 90 seconds apart differ by 90.
        TimeSpan diff = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        return diff.TotalSeconds;
    }

    private void TestFavorites()
    {
        var currentFavorites = this.FavoriteProducts.List<Product>();
        foreach (var item in currentFavorites)
        {
            var sta = item as SurfaceTreatment;
            if (sta != null)
            {
                Debug.Log(sta.FriendlyName + " is an STA with ");
            }
        }
    }

    private void OnAppClientAvailable(AppClient client)
    {
        if (client != null)
        {
            // This is the first time we're seeing the client - let's save the favorites
            this.initialFavorites = client.FavoriteProducts;

            if (this.state == DataLibraryState.Initializing)
            {
                this.state = DataLibraryState.Loading;
                this.UpdateDataSets();
            }
            // Notify anyone that cares about new client
            if (OnAppClientRefreshed != null)
            {
                // This fires for every non-null client, including ones returned by forced
                // refreshes, and not only the first.
                OnAppClientRefreshed(client);
            }
        }
        else
        {
            if (this.state == DataLibraryState.Initializing)
            {
                Debug.LogError("Genie Data Library - could not get app client during initialization. Will try again after a delay");
                LeanTween.delayedCall(this.gameObject, 5f, () =>
                {
                    // Unity's overloaded equality makes a destroyed component compare equal to
                    // null, so a call that fires after the library is destroyed does nothing.
                    if (this != null)
                    {
                        // This is rechecked because a client may have arrived in the meantime. A
                        // further failure comes back into this branch and schedules another
                        // attempt 5 seconds later, so retries continue until a client arrives.
                        if (this.state == DataLibraryState.Initializing)
                        {
                            Debug.Log("Attempting to grab app client again...");
                            this.AppClientProvider.GetAppClient(this.OnAppClientAvailable);
                        }
                    }
                });
            }
            else
            {
                Debug.LogWarning("Genie Data Library - could not get app client after initialization. no need to do anything, we'll try again next time we come out of hybernaion.");
            }
        }
    }

    #region Item_Access

    /// <summary>
    /// Get a particular manufacturer by ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Manufacturer GetManufacturer(string id)
    {
        Manufacturer retVal = null;
        // Availability implies MakeDataSets has run, so the indexer below always finds the key.
        // The same holds for the other item getters.
        if (!IsAvailable())
        {
            return retVal;
        }

        this.ServerDataSets[MANUFACTURERS].Get<Manufacturer>(id, ref retVal);

        return retVal;
    }

    /// <summary>
    /// Get all brands
    /// </summary>
    /// <returns></returns>
    public List<Brand> AllBrands()
    {
        if (!IsAvailable())
        {
            Debug.LogWarning("Getting brands before they are available");
            return new List<Brand>();
        }

        return this.ServerDataSets[BRANDS].List<Brand>();
    }

    /// <summary>
    /// Get a particular brand by ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Brand GetBrand(string id)
    {
        Brand retVal = null;
        if (!IsAvailable())
        {
            return retVal;
        }
        this.ServerDataSets[BRANDS].Get<Brand>(id, ref retVal);
        return retVal;
    }

    /// <summary>
    /// Get a particular collection
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Collection GetCollection(string id)
    {
        Collection retVal = null;
        if (!IsAvailable())
        {
            return retVal;
        }

        this.ServerDataSets[COLLECTIONS].Get<Collection>(id, ref retVal);

        return retVal;
    }

    /// <summary>
    /// Get a particular SubstanceConfig by ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public SubstanceConfig GetSubstanceConfig(string id)
    {
        SubstanceConfig retVal = null;
        if (!IsAvailable())
        {
            return retVal;
        }

        this.ServerDataSets[SUBSTANCECONFIGS].Get<SubstanceConfig>(id, ref retVal);

        return retVal;
    }

    /// <summary>
    /// Get all substance configs
    /// </summary>
    /// <returns></returns>
    public List<SubstanceConfig> AllSubstanceConfigs()
    {
        if (!IsAvailable())
        {
            Debug.LogWarning("Getting brands before they are available");
            return new List<SubstanceConfig>();
        }

        return this.ServerDataSets[SUBSTANCECONFIGS].List<SubstanceConfig>();
    }

    /// <summary>
    /// Get a particular TilePattern by ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public TilePattern GetTilePattern(string id)
    {
        TilePattern retVal = null;
        if (!IsAvailable())
        {
            return retVal;
        }

        this.ServerDataSets[TILEPATTERNS].Get<TilePattern>(id, ref retVal);

        return retVal;
    }

    /// <summary>
    /// Get all TilePatterns
    /// </summary>
    /// <returns></returns>
    public List<TilePattern> AllTilePatterns()
    {
        if (!IsAvailable())
        {
            Debug.LogWarning("Getting brands before they are available");
            return new List<TilePattern>();
        }

        return this.ServerDataSets[TILEPATTERNS].List<TilePattern>();
    }

    /// <summary>
    /// Pull and add products by ID to the current product cache
    /// </summary>
    /// <param name="ids"></param>
    /// <param name="productsRetrieved"></param>
    public void FetchProducts(List<string> ids, System.Action<List<Product>> productsRetrieved)
    {
        // Unlike the item getters, this does not check availability.
        this.ProductCache.FetchAndAddEntries(ids, productsRetrieved);
    }

    #endregion

    #region FavoritesAPI

    /// <summary>
    /// Get the collection of products that are favorites
    /// </summary>
    /// <returns></returns>
    public List<Product> GetFavoriteProducts(ProductFilter filter)
    {
        var retVal = new List<Product>();
        if (!IsAvailable())
        {
            return retVal;
        }

        var brand = this.PartnerModeBrand();
        if (brand != null)
        {
            // The caller's filter is changed in place. In partner mode its BrandIds are replaced
            // by the partner brand, and the change stays on the object after the call returns.
            filter.BrandIds = new List<string> { brand.Id };
        }

        // Returns an empty list while the library is unavailable, never null.
        this.FavoriteProducts.Filter(ref retVal, filter);
        return retVal;
    }

    /// <summary>
    /// Get whether a product is a favorite by ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsFavoriteProduct(string id)
    {
        if (IsAvailable())
        {
            return this.FavoriteProducts.Has(id);
        }

        return false;
    }

    // Events
    public delegate void FavoriteStateChanged(Product product, bool isFavorite);

    /// <summary>
    /// Event that is fired when a product's favorite state changes
    /// </summary>
    public static event FavoriteStateChanged OnFavoriteStateChanged;

    /// <summary>
    /// method to Set or UnSet a product as a favorite
    /// </summary>
    /// <param name="product"></param>
    /// <param name="favoriteStatus"></param>
    public void SetFavoriteProduct(Product product, bool favoriteStatus)
    {
        if (IsAvailable())
        {
            // Adding an existing favorite, or removing one that is absent, changes nothing and
            // sends no analytics event. OnFavoriteStateChanged still fires with the requested
            // status.
            if (favoriteStatus && !this.FavoriteProducts.Has(product.Id))
            {
                this.FavoriteProducts.AddEntry(product);
                // A favorited product is also put into the product cache. Unfavoriting removes it
                // from favorites only, so it stays cached.
                this.ProductCache.AddEntry(product);
                AnalyticsEngine.ProductEvent("Product Favorited", product);
            }
            else if (!favoriteStatus && this.FavoriteProducts.Has(product.Id))
            {
                this.FavoriteProducts.RemoveEntry(product);
                AnalyticsEngine.ProductEvent("Product Unfavorited", product);
            }

            if (OnFavoriteStateChanged != null)
            {
                OnFavoriteStateChanged(product, favoriteStatus);
            }
        }
        else
        {
            Debug.LogWarning("Attempting to set/unset favorite when library unavailable");
        }
    }

    /// <summary>
    /// Get the collection of design inspirations that are favorites
    /// </summary>
    /// <returns></returns>
    public List<DesignInspiration> GetFavoriteInspirations(DesignInspirationFilter filter)
    {
        var retVal = new List<DesignInspiration>();
        if (!IsAvailable())
        {
            return retVal;
        }

        var brand = this.PartnerModeBrand();
        if (brand != null)
        {
            filter.Brands = new List<Brand>() { brand };
        }

        this.FavoriteInspirations.Filter(ref retVal, filter);
        return retVal;
    }

    /// <summary>
    /// Get whether a design inspiration is a favorite by ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsFavoriteInspiration(string id)
    {
        if (IsAvailable())
        {
            return this.FavoriteInspirations.Has(id);
        }

        return false;
    }

    // Events
    public delegate void FavoriteDesignStateChanged(DesignInspiration designInspiration, bool isFavorite);

    /// <summary>
    /// Event that is fired when a design's favorite state changes
    /// </summary>
    public static event FavoriteDesignStateChanged OnFavoriteDesignStateChanged;

    /// <summary>
    /// method to Set or UnSet an item as a favorite
    /// </summary>
    /// <param name="item"></param>
    /// <param name="favoriteStatus"></param>
    public void SetFavoriteInspiration(DesignInspiration item, bool favoriteStatus)
    {
        if (IsAvailable())
        {
            // As with products, a no-op add or remove still raises OnFavoriteDesignStateChanged.
            if (favoriteStatus && !this.FavoriteInspirations.Has(item.Id))
            {
                this.FavoriteInspirations.AddEntry(item);
            }
            else if(!favoriteStatus && this.FavoriteInspirations.Has(item.Id))
            {
                this.FavoriteInspirations.RemoveEntry(item);
            }

            if (OnFavoriteDesignStateChanged != null)
            {
                OnFavoriteDesignStateChanged(item, favoriteStatus);
            }
        }
        else
        {
            Debug.LogWarning("Attempting to set/unset favorite inspiration when library unavailable");
        }
    }



    // get default geom defs
    public List<GeometryDefinition> DefaultCounterGeometryDefinitions
    {
        get
        {
            // Built once and shared. Every caller gets the same list, so changing it affects later
            // callers.
            if (this.defaultCounterGeometryDefinitions == null)
            {
                this.defaultCounterGeometryDefinitions = new List<GeometryDefinition>();
                GeometryDefinition rect = new GeometryDefinition()
                {
                    Id = "rectangle", GeometrySource = "rectangle"
                };
                this.defaultCounterGeometryDefinitions.Add(rect);
                GeometryDefinition lShape = new GeometryDefinition()
                {
                    Id = "l-shape", GeometrySource = "l-shape"
                };
                this.defaultCounterGeometryDefinitions.Add(lShape);
                GeometryDefinition rounded = new GeometryDefinition()
                {
                    Id = "rounded", GeometrySource = "rounded"
                };
                this.defaultCounterGeometryDefinitions.Add(rounded);
                GeometryDefinition waterfall = new GeometryDefinition()
                {
                    Id = "waterfall", GeometrySource = "waterfall"
                };
                this.defaultCounterGeometryDefinitions.Add(waterfall);
            }

            return this.defaultCounterGeometryDefinitions;
        }
    }

    public RoomObjectDefinition DefaultCounterRoomObjectDefinition
    {
        get
        {
            // countersFilter is shared and GetFavoriteProducts writes to it. BrandIds is therefore
            // reset on every call, so a brand from an earlier partner session is not carried over.
            var brand = this.PartnerModeBrand();
            if (brand != null)
            {
                this.countersFilter.BrandIds = new List<string> { brand.Id };
            }
            else
            {
                this.countersFilter.BrandIds = null;
            }

            var favoriteCounters = this.GetFavoriteProducts(this.countersFilter);
            RoomObjectDefinition def = null;
            if (favoriteCounters != null && favoriteCounters.Count > 0)
            {
                // Only the first matching favorite is considered. If it is not a
                // RoomObjectDefinition, the result is null even when later entries would qualify.
                def = favoriteCounters[0] as RoomObjectDefinition;
                return def;
            }

            return def;
        }
    }

    public List<Product> ProductsForCurrentProjectWithCategories(List<ProductCategory.Category> categories)
    {
        var defaultProducts = ProjectEditor.Instance.Projects.CurrentProject.GetProducts(false, false, categories);
        List<string> partnerBrandIds = null;
        var brand = this.PartnerModeBrand();
        if (brand != null)
        {
            partnerBrandIds = new List<string> { brand.Id };
        }
        ProductFilter productFilter = new ProductFilter(categories, partnerBrandIds, null, null, null);

        var favoriteProducts = this.GetFavoriteProducts(productFilter);

        // Favorites come first, then project products whose Id is not already among them. For
        // example, favorites [A, B] and project products [B, C] give [A, B, C].
        foreach (var item in defaultProducts)
        {
            if (favoriteProducts.Find(entry => entry.Id.Equals(item.Id)) == null)
            {
                favoriteProducts.Add(item);
            }
        }

        return favoriteProducts;
    }

    #endregion

    public SurfaceTreatmentApplication NullTreatmentApplication
    {
        get
        {
            // Built once and cached. Later changes to DefaultTreatments do not replace an
            // application that has already been built.
            if (this.nullTreatmentApplication == null)
            {
                SurfaceTreatment tempTreatment = null;
                if (this.DefaultTreatments.Has(NULL_TREATMENT_ID))
                {
                    this.DefaultTreatments.Get<SurfaceTreatment>(NULL_TREATMENT_ID, ref tempTreatment);
                }

                // The fallback keeps NULL_TREATMENT_ID, so IsNullTreatment still recognizes it. It
                // also gets one variation to select from.
                if (tempTreatment == null)
                {
                    Debug.LogError("You have no null treatment defined! Will create a dummy");
                    tempTreatment = new SurfaceTreatment();
                    tempTreatment.Id = NULL_TREATMENT_ID;
                    var variation = new SurfaceTreatmentVariation();
                    variation.Id = "NULL_VARIATION";
                    tempTreatment.Variations = new List<SurfaceTreatmentVariation> { variation };
                }

                this.nullTreatmentApplication = tempTreatment.DefaultProductSelection() as SurfaceTreatmentApplication;
            }

            return this.nullTreatmentApplication;
        }
    }

    public static bool IsNullTreatment(Product surfaceTreatment)
    {
        // A null product or a null Id gives false, not an exception.
        return (surfaceTreatment != null && (surfaceTreatment.Id != null && surfaceTreatment.Id.Equals(NULL_TREATMENT_ID)));
    }

    #endregion
    /// <summary>
    /// Listen for focus - refresh data set if not refreshed recently
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {      
        // Longer than a certain time and we come back, we refresh data
        if (hasFocus && UTCSeconds() - lastRefreshTimeSinceUTCSeconds > MinRefreshDelay)
        {
            this.ForceUpdate();
        }
    }

    public void ForceUpdate()
    {
        // Only a Loaded library can refresh. Moving to Stale keeps IsAvailable true, so the
        // getters go on serving the old data while the sets reload. The forced client request does
        // not start a second data fetch, because OnAppClientAvailable only calls UpdateDataSets
        // while Initializing.
        if (this.state == DataLibraryState.Loaded)
        {
            this.state = DataLibraryState.Stale;
            this.AppClientProvider.GetAppClient(this.OnAppClientAvailable, true);
            this.UpdateDataSets();
        }
        else
        {
            Debug.LogWarning("CANNOT FORCE UPDATE WHILE ALREADY UPDATING!");
        }
    }

    /// <summary>
    /// Listen for app invocations and save off the datasets
    /// </summary>
    /// <param name="isPausing"></param>
    void OnApplicationPause(bool isPausing)
    {
        if (isPausing)
        {
            // Sets are cached on pause only when they hold loaded data.
            if (this.IsAvailable())
            {
                this.SaveSets();
            }
        }
    }

    /// <summary>
    /// Save all the data sets
    /// </summary>
    private void SaveSets()
    {
        foreach (KeyValuePair<string, IDataSet> item in this.ServerDataSets)
        {
            item.Value.CacheIfRequired();
        }
    }

    public override void OnDestroy()
    {
        // The sets are cached before the base singleton teardown runs, and only if they were
        // loaded.
        if (this.IsAvailable())
        {
            foreach (KeyValuePair<string, IDataSet> item in this.ServerDataSets)
            {
                item.Value.CacheIfRequired();
            }
        }

        base.OnDestroy();
    }

    private Brand PartnerModeBrand()
    {
        // A brand is returned only when partner mode is on. Otherwise callers apply no brand
        // restriction.
        if (PartnerModeHelper.GetPartnerState() == PartnerModeHelper.PartnerState.PartnerModeOn)
        {
            return PartnerModeHelper.GetPartnerModeBrand();
        }
        return null;
    }
}
