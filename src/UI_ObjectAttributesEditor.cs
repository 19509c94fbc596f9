using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Edits the public fields of objects that carry an [Info] name: a toggle for a bool, an input
/// field for a number or a text, a button that steps through the values of an enum. Edits go into
/// the object at once; Save raises E_OnSave and closes, Close only closes (E_OnClose both times).
/// With SetInit, a reset button copies the values of a default object back.
/// </summary>
public class UI_ObjectAttributesEditor : MonoBehaviour
{
    public Text labelText;
    /// <summary>
    /// Parent of the rows.
    /// </summary>
    public RectTransform content;
    public Button saveButton;
    public Button closeButton;
    public Button resetButton;

    /// <summary>
    /// Raised when the edits are saved.
    /// </summary>
    public event Data.D_Void E_OnSave;
    /// <summary>
    /// Raised when the editor closes, after a save too.
    /// </summary>
    public event Data.D_Void E_OnClose;

    /// <summary>
    /// One edited field of one object.
    /// </summary>
    class Row
    {
        public object target;
        public FieldInfo fi;
        public UI_EditFrame ef;
    }

    private List<object> objList = new List<object>();
    private List<Row> rowList = new List<Row>();
    private List<GameObject> rowObjects = new List<GameObject>();
    private object initObj;
    private bool isClose;

    private const string PATH = "UI/UI_ObjectAttributesEditor";

    public static UI_ObjectAttributesEditor Create(Transform parent = null)
    {
        UI_ObjectAttributesEditor oae = OBJ.CreateUI(PATH, parent).GetComponent<UI_ObjectAttributesEditor>();
        return oae;
    }

    private void Awake()
    {
        saveButton.onClick.AddListener(Save);
        closeButton.onClick.AddListener(Close);
        resetButton.onClick.AddListener(ResetToInit);
        resetButton.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        UIManager.AddUI(gameObject);
    }

    private void OnDisable()
    {
        UIManager.RemoveUI(gameObject);
    }

    /// <summary>
    /// The return key closes the editor while it is the topmost UI.
    /// </summary>
    private void Update()
    {
        if (UIManager.CurrentUI == gameObject && XInput.IsPressReturnKey())
        {
            Close();
        }
    }

    #region 添加

    /// <summary>
    /// Adds the editable fields of obj.
    /// </summary>
    public void Add(object obj)
    {
        if (obj == null || objList.Contains(obj))
        {
            return;
        }
        objList.Add(obj);

        Type type = obj.GetType();
        InfoAttribute cia = (InfoAttribute)Attribute.GetCustomAttribute(type, typeof(InfoAttribute));
        string title = cia != null && cia.Name != null ? cia.Name : "属性设置";
        if (objList.Count == 1)
        {
            labelText.text = title;
        }
        else
        {
            rowObjects.Add(UI_EditFrame.Create(content, "[" + title + "]").gameObject);
        }

        foreach (FieldInfo fi in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            InfoAttribute ia = (InfoAttribute)Attribute.GetCustomAttribute(fi, typeof(InfoAttribute));
            if (ia == null || ia.Name == null || !CanEdit(fi.FieldType))
            {
                continue;
            }
            AddRow(obj, fi, ia.Name);
        }
    }

    /// <summary>
    /// Adds the fields of obj; init, when given, is its default (SetInit).
    /// </summary>
    public void Add(object obj, object init)
    {
        Add(obj);
        if (init != null)
        {
            SetInit(init);
        }
    }

    /// <summary>
    /// Removes every object and row.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < rowObjects.Count; i++)
        {
            if (rowObjects[i] != null)
            {
                Destroy(rowObjects[i]);
            }
        }
        rowObjects.Clear();
        rowList.Clear();
        objList.Clear();
        initObj = null;
        resetButton.gameObject.SetActive(false);
        labelText.text = string.Empty;
    }

    /// <summary>
    /// The object whose values the reset button copies back into the edited objects of its type.
    /// </summary>
    public void SetInit(object init)
    {
        initObj = init;
        resetButton.gameObject.SetActive(init != null);
    }

    static bool CanEdit(Type t)
    {
        return t == typeof(bool) || t == typeof(string) || t == typeof(int) || t == typeof(float) || t == typeof(double) || t == typeof(long) || t.IsEnum;
    }

    void AddRow(object target, FieldInfo fi, string name)
    {
        Row row = new Row();
        row.target = target;
        row.fi = fi;
        Type t = fi.FieldType;
        if (t == typeof(bool))
        {
            row.ef = UI_EditFrame.CreateToggle(content, name, OnToggle);
            rowObjects.Add(row.ef.gameObject);
        }
        else if (t.IsEnum)
        {
            UI_EditFrame title = UI_EditFrame.Create(content, name);
            rowObjects.Add(title.gameObject);
            row.ef = UI_EditFrame.CreateButton(title.transform, string.Empty, OnClickEnum);
        }
        else
        {
            InputField.ContentType ct = InputField.ContentType.Standard;
            if (t == typeof(int) || t == typeof(long))
            {
                ct = InputField.ContentType.IntegerNumber;
            }
            else if (t == typeof(float) || t == typeof(double))
            {
                ct = InputField.ContentType.DecimalNumber;
            }
            row.ef = UI_EditFrame.CreateInputField(content, name, OnInputEnd, ct);
            rowObjects.Add(row.ef.gameObject);
        }
        row.ef.value = row;
        rowList.Add(row);
        ShowRow(row);
    }

    #endregion

    #region 编辑

    /// <summary>
    /// Shows the field's current value in its row.
    /// </summary>
    void ShowRow(Row row)
    {
        object v = row.fi.GetValue(row.target);
        Type t = row.fi.FieldType;
        if (t == typeof(bool))
        {
            row.ef.toggle.isOn = (bool)v;
        }
        else if (t.IsEnum)
        {
            row.ef.SetTextContent(GetEnumName(v));
        }
        else
        {
            row.ef.inputField.text = v == null ? string.Empty : Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    void OnToggle(UI_EditFrame ef)
    {
        Row row = ef.value as Row;
        if (row != null)
        {
            row.fi.SetValue(row.target, ef.toggle.isOn);
        }
    }

    /// <summary>
    /// Steps to the next value of the enum, back to the first after the last.
    /// </summary>
    void OnClickEnum(UI_EditFrame ef)
    {
        Row row = ef.value as Row;
        if (row == null)
        {
            return;
        }
        Array values = Enum.GetValues(row.fi.FieldType);
        object v = row.fi.GetValue(row.target);
        int index = Array.IndexOf(values, v);
        object next = values.GetValue((index + 1) % values.Length);
        row.fi.SetValue(row.target, next);
        ShowRow(row);
    }

    /// <summary>
    /// Text that does not read as the field's type leaves the field as it was.
    /// </summary>
    void OnInputEnd(UI_EditFrame ef)
    {
        Row row = ef.value as Row;
        if (row == null)
        {
            return;
        }
        string str = ef.inputField.text;
        Type t = row.fi.FieldType;
        try
        {
            object v;
            if (t == typeof(string))
            {
                v = str;
            }
            else
            {
                v = Convert.ChangeType(str, t, CultureInfo.InvariantCulture);
            }
            row.fi.SetValue(row.target, v);
        }
        catch (Exception)
        {
        }
        ShowRow(row);
    }

    /// <summary>
    /// Copies every shown field back from the default object, when it is of the same type.
    /// </summary>
    void ResetToInit()
    {
        if (initObj == null)
        {
            return;
        }
        for (int i = 0; i < rowList.Count; i++)
        {
            Row row = rowList[i];
            if (row.fi.DeclaringType.IsInstanceOfType(initObj))
            {
                row.fi.SetValue(row.target, row.fi.GetValue(initObj));
                ShowRow(row);
            }
        }
    }

    static string GetEnumName(object v)
    {
        if (v == null)
        {
            return string.Empty;
        }
        FieldInfo fi = v.GetType().GetField(v.ToString());
        if (fi != null)
        {
            InfoAttribute ia = (InfoAttribute)Attribute.GetCustomAttribute(fi, typeof(InfoAttribute));
            if (ia != null && ia.Name != null)
            {
                return ia.Name;
            }
        }
        return v.ToString();
    }

    #endregion

    public void Save()
    {
        if (E_OnSave != null)
        {
            E_OnSave();
        }
        Close();
    }

    public void Close()
    {
        if (isClose)
        {
            return;
        }
        isClose = true;
        if (E_OnClose != null)
        {
            E_OnClose();
        }
        Destroy(gameObject);
    }
}
