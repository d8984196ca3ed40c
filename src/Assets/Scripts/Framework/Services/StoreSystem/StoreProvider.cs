using System.Linq;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.StoreSystem
{
  /// <summary>
  /// The provider part of Store: store requests run one at a time, in the order made.
  /// </summary>
  public abstract partial class Store : Provider
  {
    Queue<IStoreRequest> _requestQueue = new Queue<IStoreRequest>();
    protected IStoreRequest _currentRequest;

    public bool isFetchingProducts => _currentRequest is QueryInventory || _requestQueue.Any((request) => request is QueryInventory);

    public virtual void Awake() {}

    protected void MakeRequest(IStoreRequest request)
    {
      _requestQueue.Enqueue(request);
      if (_currentRequest == null)
        ExecuteNextRequest();
    }

    /// <summary>
    /// Ends the current request (it is destroyed, so it stops listening) and starts the next one.
    /// </summary>
    protected void OnRequestComplete()
    {
      if (_currentRequest != null)
        _currentRequest.Destroy();
      _currentRequest = null;
      ExecuteNextRequest();
    }

    protected void ClearQueue()
    {
      _requestQueue.Clear();
    }

    protected Product? GetProductWithType(int type)
    {
      IEnumerable<Product> results = products.Where((pd) => (pd.type == type));
      return results.Count() > 0 ? results.First() : (Product?)null;
    }

    void ExecuteNextRequest()
    {
      if (_requestQueue.Count == 0)
        return;

      _currentRequest = _requestQueue.Dequeue();
      _currentRequest.Execute();
    }
  }
}
