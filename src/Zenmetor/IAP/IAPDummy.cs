using System;
using System.Collections.Generic;

namespace Zenmetor.IAP
{
	/// <summary>
	/// The store where there is none: a validation ends at once with no product valid, so nothing
	/// can be bought, and there is no transaction to finish or restore.
	/// </summary>
	public class IAPDummy : IIAP
	{
		private List<IIAPProduct> _products;

		public event Action<bool> onProductsValidated;

		public void ValidateProducts(string[] productIds)
		{
			bool listChanged = _products == null;
			_products = new List<IIAPProduct>();
			Action<bool> handler = onProductsValidated;
			if (handler != null)
			{
				handler(listChanged);
			}
		}

		public IEnumerable<IIAPProduct> GetValidatedProducts()
		{
			return _products;
		}

		public int GetValidatedProductsCount()
		{
			return _products == null ? 0 : _products.Count;
		}

		public IIAPProduct GetValidatedProduct(string productId)
		{
			return null;
		}

		public void StartProcessing()
		{
		}

		public void StopProcessing()
		{
		}

		public void FinalizeTransaction(string transactionId)
		{
		}

		public void RestoreCompletedTransactions()
		{
		}
	}
}
