/*
 * Declares lifecycle hooks for data owners and a single validation check.
 */
namespace ZenneRex.DataManager
{
    public interface IDataOwner
    {
        void Init();
        void Reload();
        void Save();
        void Clear();
    }

    public interface IDataValidate
    {
        bool Validate();
    }
}
