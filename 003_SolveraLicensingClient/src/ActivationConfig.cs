namespace Solvera.Licensing.Client
{
    /// <summary>
    /// What an activations set keeps for each of its activations besides the activation's own
    /// storage.
    /// </summary>
    public sealed class ActivationConfig
    {
        public string ProductId { get; set; }
    }
}
