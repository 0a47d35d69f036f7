namespace Silver.Blazor.ExtendedServices
{
    /// <summary>
    /// Which fields the form shows: those up to Periority, or only the required ones.
    /// </summary>
    public class BeViewPeriorityState
    {
        private int periority = 1;
        private bool requiredOnly;

        public event Action PeriorityChanged;

        public int Periority
        {
            get => periority;
            set
            {
                periority = value;
                PeriorityChanged?.Invoke();
            }
        }

        public bool RequiredOnly
        {
            get => requiredOnly;
            set
            {
                requiredOnly = value;
                PeriorityChanged?.Invoke();
            }
        }
    }
}
