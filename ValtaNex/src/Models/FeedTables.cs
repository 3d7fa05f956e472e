/*
 * Defines the sqlite-net table classes for locally cached feed data. Most of them are link rows
 * that tie a parent id (leksikon entry, recipe, place or news item) to content ids, ingredients,
 * audio or images. Each link row has an auto-increment surrogate key and an index on its parent
 * column, so rows are found by parent. News, Event and ResponseHash carry keys supplied by the
 * caller. News fetches its content through the shared Database.Instance.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValtaNex.Models
{
	public class LeksikonContent
	{
		/// <summary>
		/// A row inserted with no ID of its own gets the next value assigned by SQLite.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		/// <summary>
		/// Lookups by ContentID alone are not covered by this index and scan the whole table.
		/// </summary>
		[Indexed]
		public int LeksikonID { get; set; }
		public int ContentID { get; set; }
	}

	public class RecipeContent
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		[Indexed]
		public int RecipeID { get; set; }
		public int ContentID { get; set; }
		public string Tab { get; set; }
	}

	public class IngredientRenvezaPlace
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		/// <summary>
		/// Both ends are indexed, so a link can be found from either the ingredient or the place.
		/// </summary>
		[Indexed]
		public int IngredientId { get; set; }
		[Indexed]
		public int RenvezaPlaceId { get; set; }
	}

	public class RecipeIngredient
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		[Indexed]
		public int RecipeId { get; set; }
		public int IngredientId { get; set; }
	}

	public class RenvezaPlaceAudio
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		[Indexed]
		public int RenvezaPlaceId { get; set; }
		public string Url { get; set; }
		public string Transcript { get; set; }
	}

	public class RenvezaPlaceContent
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		[Indexed]
		public int RenvezaPlaceID { get; set; }
		public int ContentID { get; set; }
	}

	public class RenvezaPlaceImage
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		[Indexed]
		public int RenvezaPlaceId { get; set; }
		public string Url { get; set; }
	}

	public class News
	{
		/// <summary>
		/// Not auto-increment: the caller supplies the ID, and a second insert with the same ID
		/// violates the primary key.
		/// </summary>
		[PrimaryKey]
		public int ID { get; set; }
		public string Title { get; set; }

		/// <summary>
		/// Queries the database on every call and caches nothing on this object; because it is a
		/// method and not a property, sqlite-net does not map it as a column.
		/// </summary>
		public async Task<List<Content>> Contents()
		{
			return await Database.Instance.GetContentByNews(ID);
		}
	}

	public class NewsContent
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		[Indexed]
		public int NewsID { get; set; }
		public int ContentID { get; set; }
	}

	public class ResponseHash
	{
		/// <summary>
		/// Holds one row per request key, so storing a new hash for that key replaces the old one
		/// instead of adding another.
		/// </summary>
		[PrimaryKey]
		public string RequestKey { get; set; }
		public string Hash { get; set; }
	}

	public class Event
	{
		[PrimaryKey]
		public int ID { get; set; }

		public int MaxParticipants { get; set; }
		public int MinParticipants { get; set; }
		public string CompanyName { get; set; }
		public string LocationType { get; set; }
		public string CategoryTitle { get; set; }

		public string Title { get; set; }
		public string Description { get; set; }

		public int Price { get; set; }
		public int Fee { get; set; }
		/// <summary>
		/// Derived and never stored directly, for example Price 100 plus Fee 25 gives 125.
		/// </summary>
		public int FullPrice
		{
			get
			{
				return Price + Fee;
			}
		}
		public int Time { get; set; }

		public string Address { get; set; }
		public string Floor { get; set; }
		public string City { get; set; }
		public string Zipcode { get; set; }

		public string CVR { get; set; }

		public bool Company { get; set; }
		public int Deadline { get; set; }

		public bool IsFree { get; set; }

		public string Image { get; set; }

		public string Link { get; set; }
	}
}
