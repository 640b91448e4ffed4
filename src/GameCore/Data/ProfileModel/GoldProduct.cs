/*
 * Holds the shop's gold and silver product catalogs as plain serializable records. GoldProduct
 * pairs a store id with a gold amount and a price in a currency. SilverProduct pairs an integer id
 * with a silver amount and its cost in gold. GoldProducts and SilverProducts each expose their
 * list through an explicit interface property that returns the same public list, so changes made
 * through either path are shared.
 */
using GameCore.Net.Rest;
using GameCore.Tools;
using System.Collections.Generic;
using UnityEngine;

namespace GameCore.Data.ProfileModel
{
	[System.Serializable]
	public class GoldProduct
	{
		[SerializeField]
		private string _id;
		[SerializeField]
		private int _gold;
		[SerializeField]
		private float _price;
		[SerializeField]
		private Currency _currency;

		public GoldProduct(string id, int gold, float price, Currency currency)
		{
			_id = id;
			_gold = gold;
			_price = price;
			_currency = currency;
		}

		public string Id
		{
			get
			{
				return _id;
			}
		}

		public int Gold
		{
			get
			{
				return _gold;
			}
		}

		public float Price
		{
			get
			{
				return _price;
			}
		}

		public Currency Currency
		{
			get
			{
				return _currency;
			}
		}
	}

	[System.Serializable]
	public class GoldProducts : IGoldProducts
	{
		public List<GoldProduct> Products = new List<GoldProduct>();

		public GoldProducts()
		{
			Products = new List<GoldProduct>();
		}

		List<GoldProduct> IGoldProducts.Products
		{
			get
			{
				return Products;
			}
		}

		public GoldProduct GetProduct(string id)
		{
			// Compares ids with ordinal string equality, so case and whitespace must match
			// exactly.
			return Products.FirstMatch(product => product.Id == id);
		}
	}

	[System.Serializable]
	public class SilverProduct
	{
		[SerializeField]
		private int _id;
		[SerializeField]
		private int _silver;
		[SerializeField]
		private int _goldPrice;

		public SilverProduct(int id, int silver, int goldPrice)
		{
			_id = id;
			_silver = silver;
			_goldPrice = goldPrice;
		}
		public int Id
		{
			get
			{
				return _id;
			}
		}

		public int Silver
		{
			get
			{
				return _silver;
			}
		}

		/// <summary>
		/// Stored as an int and widened to float on read.
		/// </summary>
		public float GoldPrice
		{
			get
			{
				return _goldPrice;
			}
		}
	}

	[System.Serializable]
	public class SilverProducts : ISilverProducts
	{
		public List<SilverProduct> Products = new List<SilverProduct>();

		public SilverProducts()
		{
			Products = new List<SilverProduct>();
		}

		List<SilverProduct> ISilverProducts.Products
		{
			get
			{
				return Products;
			}
		}
	}
}
