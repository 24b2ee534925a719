// Stand-in for the Muneris SDK's virtual store (in-app billing): product packages come from the
// "packages" list of muneris.json; a purchase answers unpaid unless a test called PayForTests(true).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Muneris.VirtualStore
{
	public interface IVirtualStoreCallback
	{
		void OnProductPackagesQuery(List<ProductPackage> productPackages, VirtualStoreException exception);
		void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception);
	}

	public interface IProductMessageCallback
	{
		void OnProductMessageReceive(ProductMessage productMessage);
	}

	public interface IPurchaseStatusCallback { }

	public class VirtualStoreException : MunerisException
	{
		public VirtualStoreException(string message) : base(message) { }
	}

	public class VirtualStorePurchaseCancelException : VirtualStoreException
	{
		public VirtualStorePurchaseCancelException(string message) : base(message) { }
	}

	public class AppStoreInfo
	{
		public string LocalPriceWithCurrency { get; private set; }
		public AppStoreInfo(string localPriceWithCurrency) { LocalPriceWithCurrency = localPriceWithCurrency; }
	}

	public class Product
	{
		public string ProductId { get; private set; }
		public Product(string productId) { ProductId = productId; }
	}

	public class ProductPackageBundle
	{
		public int? Quantity { get; private set; }
		public Product Product { get; private set; }
		public ProductPackageBundle(Product product, int? quantity) { Product = product; Quantity = quantity; }
	}

	public class ProductPackage
	{
		public string PackageId { get; private set; }
		public string Name { get; private set; }
		public decimal Price { get; private set; }
		public AppStoreInfo AppStoreInfo { get; private set; }
		public List<ProductPackageBundle> ProductPackageBundles { get; private set; }

		public ProductPackage(string packageId, string name, decimal price, AppStoreInfo appStoreInfo, List<ProductPackageBundle> bundles)
		{
			PackageId = packageId;
			Name = name;
			Price = price;
			AppStoreInfo = appStoreInfo;
			ProductPackageBundles = bundles;
		}

		public override string ToString()
		{
			return "ProductPackage " + PackageId;
		}
	}

	// The goods of a paid purchase, delivered to the product message callbacks.
	public class ProductMessage
	{
		public List<ProductPackageBundle> ProductPackageBundles { get; private set; }
		public ProductMessage(List<ProductPackageBundle> bundles) { ProductPackageBundles = bundles; }
		public string GetText(string defaultText) { return defaultText; }
	}

	public class ProductPackageQuery { }

	public static class VirtualStore
	{
		static bool pays;

		// Only tests call this: true makes the next purchases pay, false (the default) leaves them unpaid.
		public static void PayForTests(bool pays)
		{
			VirtualStore.pays = pays;
		}

		public static void QueryProductPackages(ProductPackageQuery query)
		{
			List<ProductPackage> packages = Packages();
			foreach (IVirtualStoreCallback c in global::Muneris.Muneris.Callbacks<IVirtualStoreCallback>())
				c.OnProductPackagesQuery(packages, null);
		}

		public static void Purchase(string packageId)
		{
			UnityEngine.Debug.Log("Muneris purchase: " + packageId);
			ProductPackage package = Packages().Find(p => p.PackageId == packageId)
				?? new ProductPackage(packageId, packageId, 0m, null, new List<ProductPackageBundle>());
			if (!pays) {
				foreach (IVirtualStoreCallback c in global::Muneris.Muneris.Callbacks<IVirtualStoreCallback>())
					c.OnProductPackagePurchase(package, new VirtualStoreException("Purchase failed: billing is not available"));
				return;
			}
			foreach (IVirtualStoreCallback c in global::Muneris.Muneris.Callbacks<IVirtualStoreCallback>())
				c.OnProductPackagePurchase(package, null);
			ProductMessage message = new ProductMessage(package.ProductPackageBundles);
			foreach (IProductMessageCallback c in global::Muneris.Muneris.Callbacks<IProductMessageCallback>())
				c.OnProductMessageReceive(message);
		}

		// The "packages" of muneris.json; none when there is no file.
		static List<ProductPackage> Packages()
		{
			List<ProductPackage> packages = new List<ProductPackage>();
			Hashtable settings = global::Muneris.Muneris.Settings();
			ArrayList list = settings == null ? null : settings["packages"] as ArrayList;
			if (list == null)
				return packages;
			foreach (Hashtable p in list) {
				List<ProductPackageBundle> bundles = new List<ProductPackageBundle>();
				if (p["bundles"] is ArrayList bundleList)
					foreach (Hashtable b in bundleList)
						bundles.Add(new ProductPackageBundle(new Product(b["productId"] as string), b["quantity"] == null ? (int?)null : Convert.ToInt32(b["quantity"])));
				string localPrice = p["localPrice"] as string;
				packages.Add(new ProductPackage(p["id"] as string, p["name"] as string, Convert.ToDecimal(p["price"] ?? 0),
					localPrice == null ? null : new AppStoreInfo(localPrice), bundles));
			}
			return packages;
		}
	}
}
