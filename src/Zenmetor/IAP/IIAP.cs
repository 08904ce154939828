using System;
using System.Collections.Generic;

namespace Zenmetor.IAP
{
	/// <summary>
	/// The store behind in-app purchases: it validates the game's product ids and finishes
	/// transactions. onProductsValidated is raised when a validation ends, with whether the list
	/// of validated products changed.
	/// </summary>
	public interface IIAP
	{
		event Action<bool> onProductsValidated;

		void ValidateProducts(string[] productIds);

		/// <summary>
		/// Null before any validation.
		/// </summary>
		IEnumerable<IIAPProduct> GetValidatedProducts();

		int GetValidatedProductsCount();

		/// <summary>
		/// Null when the product was not validated.
		/// </summary>
		IIAPProduct GetValidatedProduct(string productId);

		/// <summary>
		/// Starts handling the store's transactions (purchases and restores).
		/// </summary>
		void StartProcessing();

		void StopProcessing();

		/// <summary>
		/// Tells the store that the transaction was granted.
		/// </summary>
		void FinalizeTransaction(string transactionId);

		void RestoreCompletedTransactions();
	}
}
