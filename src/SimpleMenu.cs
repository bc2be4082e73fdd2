/*
 * Keeps one persistent debug menu that gathers registered options and rebuilds its category pages
 * after they change. The static AddOption and RemoveOption forward to that instance and do nothing
 * when there is none, as in release builds. Add and Remove only mark the menu as changed. Update
 * then rebuilds it by destroying every page and cloning a hidden template once per category.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SimpleMenu : MonoBehaviour
{
    public static bool True() { return true; }
    public static bool Disabled() { return true; }
    public static bool False() { return false; }
    [SerializeField]
    protected MenuViewFactory _factory;
    [SerializeField]
    protected MenuCategoryItem _categoryTemplate;

    private List<IMenuOption> _options = new List<IMenuOption>();
    private List<MenuCategoryItem> _pages = new List<MenuCategoryItem>();
 	private bool _changed;

    public static SimpleMenu Instance { get; private set; }

    /// <summary>
    /// Needs a live instance, because Instance is dereferenced without a null check.
    /// </summary>
    public static MenuViewFactory GetFactory() { return Instance._factory; }


    public static void AddOption(IMenuOption option)
    {
        if (Instance != null)
            Instance.Add(option);
    }

    public static void RemoveOption(IMenuOption option)
    {
        if (Instance != null)
            Instance.Remove(option);
    }

  

    void Awake ()
    {
        if (Debug.isDebugBuild)
        {
            // A later copy destroys itself, so the first instance, which survives scene loads,
            // stays the only one.
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }
	}

    void Start()
    {
        // The template stays hidden, so only its clones show as pages.
        _categoryTemplate.gameObject.SetActive(false);
        Hide();
    }

    public void Hide ()
    {
        gameObject.SetActive(false);
    }

    public void Show ()
    {
        gameObject.SetActive(true);
    }

    public void Add (IMenuOption option)
    {
        // Adding the same option twice changes nothing, so each option appears once.
        if (_options.Contains(option))
            return;

        _options.Add(option);
        _changed = true;
    }

    public void Remove (IMenuOption option)
    {
        if (_options.Remove(option))
            _changed = true;
    }
    

    /// <summary>
    /// Update runs only while the object is active, so changes made while the menu is hidden are
    /// rebuilt on the next Show.
    /// </summary>
    void Update()
    {
        if (_changed)
        {
            Rebuild();
            _changed = false;
        }
    }

    void Rebuild()
    {
        Clear();

        // IsAvailable is read only here, so an availability change shows only after the next Add
        // or Remove triggers a rebuild.
        var categories = _options.Where(o => o.IsAvailable()).GroupBy(o => o.Category);
        foreach (var category in categories)
        {
            var page = AppendPage(category.Key);
            foreach (var option in category)
            {
                page.Append(option.CreateView());
            }
        }
    }

    private void Clear ()
    {
        foreach (var page in _pages)
        {
            Destroy(page.gameObject);
        }

        _pages.Clear();
    }

    private MenuCategoryItem AppendPage(string name)
    {
        var page = Instantiate(_categoryTemplate);

        // Passing false keeps the template's local layout for the clone.
        page.transform.SetParent(_categoryTemplate.transform.parent, false);
        page.gameObject.SetActive(true);
        page.Caption = name;

        _pages.Add(page);
        return page;
    }
}
