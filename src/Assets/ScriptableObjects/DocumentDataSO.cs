/*
 * Stores named documents and resolves them by exact, case-sensitive name. Each document has a main
 * sprite, two page sprite lists and an FMOD music event path. The sprite and music lookups return
 * the first match or null. The page-list lookup also reads IsPlayerMale from the SaveGameManager
 * singleton to choose between the two lists.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Unwilling.Utils;
using Unwilling.Save;

namespace Unwilling.ScriptableObjects
{
	[CreateAssetMenu(fileName = "Document_Data", menuName = "Data (Scrip.Obj.)/Document Data", order = 4)]
	public class DocumentDataSO : ScriptableObject
	{
		[System.Serializable]
		public class DocumentData
		{
			public Sprite documentSprite;
			public string documentName = string.Empty;
			public List<Sprite> multipleDocumentSprites = new List<Sprite>();
			public List<Sprite> alternativeMultipleDocumentSprites = new List<Sprite>();
			[FMODUnity.EventRef]
			public string documentMusic = string.Empty;
						
			public DocumentData(string _documentName = "", Sprite _documentSprite = null, string _documentMusic = "")
			{
				documentName = _documentName;
				documentSprite = _documentSprite;
				documentMusic = _documentMusic;
				// The main sprite becomes the first page even when it is null, so an entry built
				// with default arguments starts with one null page.
				multipleDocumentSprites.Add (documentSprite);
			}
		}

		[SerializeField]
		public List<DocumentData> m_docData = new List<DocumentData>();
		public List<DocumentData> DocData => m_docData;

		public Sprite GetDocumentSpriteFromName(string docName)
		{
			return m_docData.Where (document => document.documentName == docName)
				.Select (document => document.documentSprite)
				.FirstOrDefault ();
		}

		/// <summary>
		/// A player who is not male always gets multipleDocumentSprites. A male player gets the
		/// alternative list if it has any pages, and otherwise the main list.
		/// </summary>
		public List<Sprite> GetDocumentSpriteListFromName(string docName)
		{
			for (int i = 0; i < m_docData.Count; i++)
			{
				if (m_docData[i].documentName == docName)
				{
					if(!Singleton<SaveGameManager>.Instance.IsPlayerMale)
					{
						return m_docData[i].multipleDocumentSprites;
					}

					if (m_docData[i].alternativeMultipleDocumentSprites.Count > 0)
					{
						return m_docData[i].alternativeMultipleDocumentSprites;
					}

					return m_docData[i].multipleDocumentSprites;
				}
			}

			// When no name matches, this falls back to the first document's pages, so the list
			// needs at least one entry or this line throws.
			return m_docData[0].multipleDocumentSprites;
		}

		public string GetDocumentMusicFromName(string docName)
		{
			return m_docData.Where(document => document.documentName == docName)
				.Select(document => document.documentMusic)
				.FirstOrDefault();
		}
	}
}
