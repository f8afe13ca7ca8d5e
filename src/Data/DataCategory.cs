/*
 * Builds a top-level category from a group by copying only its id and name, and gives it no
 * parent.
 */
namespace PasswordManager.Data
{
    public class DataCategory : DataGroup
    {
        internal static DataCategory fromGroup(DataGroup dataGroup)
        {
            return new DataCategory()
            {
                dataParent = null,
                itemId = dataGroup.itemId,
                itemName = dataGroup.itemName
            };
        }
    }
}
