// Stand-in for MLAPI: NetworkVariable. The start and the tests set values the way the server's
// replication would deliver them; OnValueChanged fires on every set.
namespace MLAPI.NetworkVariable
{
    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;

        private T value;

        public NetworkVariable(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
            set
            {
                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }
}
