/*
 * Keeps a tree of groups, each holding child groups and password records, and builds it from the
 * repositories. loadGroupsAsync attaches children from a flat list and loads each child's records,
 * sections, fields and file descriptions. loadGroupAsync instead asks GroupsRepos for each level.
 * Renaming a group writes to the database only once its isReady flag is set, and loadGroupsAsync
 * sets that flag after a child is fully loaded. Lookups (parentFor, findGroupById) and
 * getPasswords walk the tree depth-first.
 */
using PasswordManager.Data.Repositories;
using PasswordManager.Services;
using System.Collections.ObjectModel;
using System.Windows;

namespace PasswordManager.Data
{
	public class DataGroup : NotifyBase
	{
		public Guid itemId { get; set; } = Guid.Empty;

		public string _itemName = "";
		/// <summary>
		/// Derived from dataParent rather than stored, so a group with no parent reports
		/// Guid.Empty.
		/// </summary>
		public Guid parentId
		{
			get
			{
				return (dataParent != null) ? dataParent.itemId : Guid.Empty;
			}
		}
		public DataGroup? dataParent { get; set; }
		/// <summary>
		/// Gates the database write in the itemName setter, so names assigned while the tree is
		/// being built are not written back.
		/// </summary>
		public bool isReady { get; set; }
		public bool isReadonly { get; set; }

		public string itemName
		{
			get
			{
				return _itemName;
			}
			set
			{
				setProperty( ref _itemName, value );
				if ( isReady )
				{
					GroupsRepos.updateGroup( this );
				}
			}
		}

		private bool _isSelected;
		public bool isSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				setProperty( ref _isSelected, value );
			}
		}

		private ObservableCollection<DataGroup> _subItems = new ObservableCollection<DataGroup>();
		public ObservableCollection<DataGroup> subItems
		{
			get
			{
				return _subItems;
			}
			set
			{
				setProperty( ref _subItems, value );
			}
		}

		private ObservableCollection<DataRecord> _recordItems = new ObservableCollection<DataRecord>();
		public ObservableCollection<DataRecord> recordItems
		{
			get
			{
				return _recordItems;
			}
			set
			{
				setProperty( ref _recordItems, value );
			}
		}

		/// <summary>
		/// Checks this group's direct children by reference first, then recurses into each subgroup
		/// in order. It returns the first group found, or null when the item is nowhere below this
		/// group, including when dataItem is this group itself.
		/// </summary>
		public DataGroup? parentFor(object dataItem)
		{
			if ( subItems.FirstOrDefault(x => x == dataItem) is DataGroup )
			{
				return this;
			}

			if ( recordItems.FirstOrDefault(x => x == dataItem) is DataRecord )
			{
				return this;
			}

			foreach ( DataGroup group in subItems.Where(x => x != null) )
			{
				DataGroup? parentGroup = group.parentFor(dataItem);
				if ( parentGroup != null )
				{
					return parentGroup;
				}
			}

			return null;
		}

		/// <summary>
		/// Appends this group's records first, then each subgroup's in turn, so a tree A{r1, B{r2}}
		/// yields [r1, r2]. Each level awaits the child before moving on, so only one level adds to
		/// the shared list at a time.
		/// </summary>
		internal Task getPasswords(List<DataRecord> passwordItems)
		{
			return Task.Run(
				async () =>
				{
					foreach ( DataRecord item in recordItems )
					{
						passwordItems.Add(item);
					}

					foreach ( DataGroup item in subItems )
					{
						await item.getPasswords(passwordItems);
					}
				}
			);
		}

		internal async Task loadGroupsAsync(List<DataGroup> dataGroups)
		{
			// Entries are matched by their computed parentId, which is Guid.Empty for an entry
			// whose dataParent is not yet set.
			foreach ( DataGroup dataGroup in dataGroups.Where(x => x.parentId == itemId) )
			{
				// Set before recursing so the child's parentId and getFullPath already resolve
				// through this group.
				dataGroup.dataParent = this;
				subItems.Add(dataGroup);

				await dataGroup.loadGroupsAsync(dataGroups);
				var actualRecords = await RecordsRepos.actualRecords(dataGroup);
				foreach ( DataRecord dataRecord in actualRecords )
				{
					dataGroup.recordItems.Add(dataRecord);
					dataRecord.dataGroup = dataGroup;

					var recordSections = await SectionsRepos.itemsAll(dataRecord);
					foreach ( DataSection recordSection in recordSections )
					{
						dataRecord.recordSections.Add(recordSection);
						recordSection.dataRecord = dataRecord;

						var fieldItems = await FieldsRepos.itemsBySection(recordSection);
						foreach ( DataField fieldItem in fieldItems )
						{
							recordSection.sectionFields.Add(fieldItem);
							fieldItem.dataSection = recordSection;
							try
							{
								// An exception for one field is shown and loading moves on to the
								// next field; the field stays in its section.
								if ( fieldItem.isBinaryFile )
								{
									// An empty value means no file is attached.
									Guid fileGuid = ( "" == fieldItem.fieldValue ) ? Guid.Empty : new Guid(fieldItem.fieldValue);
									if ( Guid.Empty != fileGuid )
									{
										// A value that is not a GUID throws at the parse above, so
										// this lookup is skipped.
										fieldItem.dataFile = await FilesRepos.itemDescriptionById(new Guid(fieldItem.fieldValue));
									}
								}
							}
							catch ( Exception loadException )
							{
								MessageBox.Show(loadException.Message);
							}
						}
					}
				}
				// Set last, after the child's subgroups, records, sections and fields are in
				// place, so only later renames reach GroupsRepos.updateGroup.
				dataGroup.isReady = true;
			}
		}

		/// <summary>
		/// Recurses up through dataParent, e.g. root "A", child "B", grandchild "C" gives "A &gt; B
		/// &gt; C".
		/// </summary>
		internal string getFullPath()
		{
			string textPath = itemName;
			if ( dataParent != null )
			{
				textPath = $"{dataParent.getFullPath()} > {textPath}";
			}
			return textPath;
		}

		/// <summary>
		/// Depth-first search that includes this group; returns null when no group in the subtree
		/// has that id.
		/// </summary>
		internal DataGroup? findGroupById(Guid groupId)
		{
			if ( itemId == groupId )
			{
				return this;
			}

			foreach ( DataGroup item in subItems )
			{
				var groupById = item.findGroupById(groupId);
				if ( groupById != null )
				{
					return groupById;
				}
			}
			return null;
		}

		/// <summary>
		/// Neither sets dataParent nor isReady on the loaded subgroups. Assigning item.dataGroup
		/// recomputes each record's itemPath before its sections load.
		/// </summary>
		internal async Task loadGroupAsync()
		{
			var groupItems = await GroupsRepos.itemsByGroup(this);
			foreach ( DataGroup item in groupItems )
			{
				subItems.Add(item);
				await item.loadGroupAsync();
			}

			var recordItems = await RecordsRepos.actualRecords(this);
			foreach ( DataRecord item in recordItems )
			{
				this.recordItems.Add(item);
				item.dataGroup = this;
				await item.loadFromDbAsync();
			}
		}
	}

	public class DataGroupFavorites : DataGroup
	{
	}

	public class DataGroupTag : DataGroup
	{
	}
}
