/// <summary>
/// 单位属性关联数据: attribute values kept per object of the game's data (a unit, an item...), keyed by the
/// object's class and id. The built-in units register their configured skill values here
/// (AddInternalObjectAttributeDataArray), and ObjectData.UpdateOADA asks whether an object has an entry.
/// </summary>
public class AttributeAssociationDataArray : DataArray
{
    /// <summary>
    /// The attribute values of one object: id is the object's id, type the name of its class.
    /// </summary>
    public class AttributeAssociationData : ObjectData
    {
        public string type;
        public ObjectAttributesDataArray oada = new ObjectAttributesDataArray();

        public AttributeAssociationData() { }

        public bool IsFor(ObjectData od)
        {
            return od != null && id == od.id && type == od.GetType().Name;
        }
    }

    public AttributeAssociationDataArray()
    {
        SetType<AttributeAssociationData>();
        da = new AttributeAssociationData[0];
    }

    /// <summary>
    /// Whether this object has attribute values here.
    /// </summary>
    public bool Contains(ObjectData od)
    {
        return Get(od) != null;
    }

    /// <summary>
    /// A fresh built-in attribute array for this object (replacing the one an earlier load made), to be filled
    /// by the caller.
    /// </summary>
    public ObjectAttributesDataArray AddInternalObjectAttributeDataArray(ObjectData od)
    {
        AttributeAssociationData aad = null;
        AttributeAssociationData[] a = GetAllDataArray<AttributeAssociationData>();
        for (int i = 0; i < a.Length && aad == null; i++)
        {
            if (a[i].IsInternalData && a[i].IsFor(od))
            {
                aad = a[i];
            }
        }
        if (aad == null)
        {
            aad = new AttributeAssociationData();
            aad.id = od.id;
            aad.type = od.GetType().Name;
            AddInternalData(aad, true, false);
        }
        aad.oada = new ObjectAttributesDataArray();
        return aad.oada;
    }

    private AttributeAssociationData Get(ObjectData od)
    {
        AttributeAssociationData[] a = GetAllDataArray<AttributeAssociationData>();
        for (int i = 0; i < a.Length; i++)
        {
            if (a[i].IsFor(od))
            {
                return a[i];
            }
        }
        return null;
    }
}
