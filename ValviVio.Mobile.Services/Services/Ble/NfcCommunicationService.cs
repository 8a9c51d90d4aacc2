/*
 * Reads and writes a device's NFC memory over BLE and keeps a cache of its parsed contents. Block
 * 0 holds an allocation header giving the cluster count, and the blocks after it hold cluster
 * definitions of two blocs each. Each definition gives the address and size of a cluster, which
 * LoadClusters reads and turns into a typed cluster. The Request-style methods load this cache on
 * first use and then answer from it. UpdateClusterValue edits cached clusters, SendProductMemory
 * writes the marked blocs back, and ClearCache or SetContextFromSerialization replace the cache.
 */
using ValviVio.Mobile.Services.CustomExceptions;
using ValviVio.Mobile.Services.Enums.Frames.NFC;
using ValviVio.Mobile.Services.Helpers;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nfc;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.NFC;
using ValviVio.Mobile.Services.Services.Ble.Tools;
using Plugin.BluetoothLE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Services.Ble
{
	public class NfcCommunicationService : INfcCommunicationService
	{
		/// <summary>
		/// Block address of the allocation header; the allocation table starts at the block after
		/// it.
		/// </summary>
		private const ushort AllocationAdress = 0;

		private readonly IBleMessagingService _bleMessagingService;

		/// <summary>
		/// Cached allocation table, header and clusters by type. Null means not read yet, and
		/// LoadClusters fills them in the order header, table, clusters.
		/// </summary>
		private AllocationClusters _allocations;
		private AllocationClusterHeader _allocationCluster;
		private Dictionary<ClusterType, ClusterBase> _clusters;

		/// <summary>
		/// Lets only one cluster load run at a time.
		/// </summary>
		private readonly MonoProcessingTaskQueue _monoprocessing = new MonoProcessingTaskQueue();

		public NfcCommunicationService(IBleMessagingService bleMessagingService)
		{
			_bleMessagingService = bleMessagingService;
		}

		public void ClearCache()
		{
			_allocations = null;
			_allocationCluster = null;
			_clusters = null;
		}

		public async Task<INfcTransaction> StartNewTransaction()
		{
			var nfcTransaction = new NfcTransaction(_bleMessagingService);
			// A failed password closes the session again, since the caller never gets the
			// transaction to dispose.
			try
			{
				await nfcTransaction.PresentPassword();
			}
			catch
			{
				nfcTransaction.Dispose();
				throw;
			}

			return nfcTransaction;
		}

		/// <summary>
		/// The first call reads every cluster from the tag into the cache; later calls read nothing
		/// from the tag until ClearCache.
		/// </summary>
		public async Task<string> RequestNfcReferenceWithCache(INfcTransaction nfcTransaction)
		{
			if (_clusters == null)
			{
				await LoadClusters(nfcTransaction);
			}

			return ((IdentificationCluster)_clusters[ClusterType.Identification]).Reference;
		}

		public async Task ReadFromEepromWithCache(INfcTransaction nfcTransaction, IProgressionWatcher progressionWatcher)
		{
			if (_clusters == null)
			{
				await LoadClusters(nfcTransaction, progressionWatcher);
			}
		}

		public async Task<NfcProductIdentification> RequestNfcProductIdentificationWithCache(INfcTransaction nfcTransaction)
		{
			if (_clusters == null)
			{
				await LoadClusters(nfcTransaction);
			}

			var identificationCluster = ((IdentificationCluster)_clusters[ClusterType.Identification]);
			var product = new NfcProductIdentification
			{
				ProductId = identificationCluster.ProductId,
				Reference = identificationCluster.Reference,
				MacAdress = identificationCluster.MacAdress,
				SoftwareVersion = identificationCluster.SoftwareVersion,
				EtatTechnique = identificationCluster.EtatTechnique,
				DateConception = identificationCluster.DateConception,
			};

			return product;
		}

		/// <summary>
		/// Reads the header, allocation table and identification cluster straight from the tag and
		/// leaves the cache untouched.
		/// </summary>
		public async Task<NfcProductIdentification> RequestNfcProductIdentificationWithoutCache(INfcTransaction nfcTransaction)
		{
			var cluster = await LoadActiveIdentificationCluster(nfcTransaction);

			if (string.IsNullOrEmpty(cluster.Reference))
			{
				throw new ProductIdentificationFailedException("Could not resolve product identification from NFC.");
			}

			var nfcProductIdentification = new NfcProductIdentification
			{
				ProductId = cluster.ProductId,
				Reference = cluster.Reference,
				MacAdress = cluster.MacAdress,
				SoftwareVersion = cluster.SoftwareVersion,
				EtatTechnique = cluster.EtatTechnique,
				DateConception = cluster.DateConception
			};

			return nfcProductIdentification;
		}

		public async Task<string> RequestNfcSoftwareVersion(INfcTransaction nfcTransaction)
		{
			if (_clusters == null)
			{
				await LoadClusters(nfcTransaction);
			}

			return ((IdentificationCluster)_clusters[ClusterType.Identification]).SoftwareVersion;
		}

		/// <summary>
		/// Finds the cached cluster that contains startBlocAddress, then reads length bytes
		/// starting at that block and byte offset within it.
		/// </summary>
		public async Task<NfcReadableContent> RequestClusterValue(INfcTransaction nfcTransaction, int startBlocAddress, int startByteAddress, int length, IProgressionWatcher progressionWatcher = null)
		{
			if (_clusters == null)
			{
				await LoadClusters(nfcTransaction, progressionWatcher);
			}

			return new NfcReadableContent(GetClusterFromStartBlocAdress(startBlocAddress).Read(startBlocAddress, startByteAddress, length));
		}

		public void UpdateClusterValue(Parameter parameter)
		{
			if (_clusters == null)
			{
				//
				// memory has not been load. We cannot update blocs that were not loaded.
				return;
			}

			// int.Parse throws FormatException if the stored addresses are not numeric.
			var startBlocAddress = int.Parse(parameter.StartBlocAddress);
			var cluster = GetClusterFromStartBlocAdress(startBlocAddress);

			var isLittleEndian = false;
			// When both bit fields parse, only bitLength bits at bitIndex are set. Otherwise the
			// whole value is written big-endian.
			if (int.TryParse(parameter.BitIndex, out var bitIndex) && int.TryParse(parameter.BitLength, out var bitLength))
				cluster.SetValue(startBlocAddress, int.Parse(parameter.StartByteAddress), ParameterHelper.GetNfcBytes(parameter), bitIndex, bitLength, false);
			else
				cluster.SetValue(startBlocAddress, int.Parse(parameter.StartByteAddress), ParameterHelper.GetNfcBytes(parameter), isLittleEndian);
		}

		public async Task SendProductMemory(INfcTransaction nfcTransaction, bool batchMode, IProgressionWatcher progressionWatcher)
		{
			// The total counts the header and table blocks plus every clonable or writable
			// cluster, so the watcher may stop below its total when fewer blocs are actually
			// written.
			progressionWatcher?.Setup(CountEditableBlocs());

			var clonedClusters = new List<ClusterType>();

			AllocationClusters allocations;
			// In batch mode the allocation table is reread from the tag and clonable clusters are
			// first written whole from the cache. Non-batch mode uses the cached table, so
			// LoadClusters must already have run.
			if (batchMode)
			{
				allocations = await LoadActiveAllocationClusters(nfcTransaction);
				clonedClusters.AddRange(await Clone(nfcTransaction, allocations, progressionWatcher));
			}
			else
			{
				allocations = _allocations;
			}

			var blocs = new List<NfcMemoryBloc>();
			var updatedClusters = new List<ClusterBase>();
			// Only writable clusters that are in the cache and were not just cloned contribute,
			// and only their blocs marked as updated.
			foreach (var allocation in allocations.ClusterDefinitions.Where(d => d.IsWritable).Select(d => d.ReadClusterType()))
				if (!clonedClusters.Contains(allocation) && _clusters.ContainsKey(allocation))
				{
					var cluster = _clusters[allocation];
					blocs.AddRange(cluster.GetUpdatedBlocs());
					// Marks are cleared only once every bloc has been written, so a failed
					// write leaves them marked and they are resent on a retry.
					updatedClusters.Add(cluster);
				}

			foreach (var bloc in blocs)
			{
				await _bleMessagingService.WriteBlocNfc(bloc.BlocAddress, bloc.BlocContent);
				progressionWatcher?.OneStepCompleted();
			}

			foreach (var updatedCluster in updatedClusters)
				updatedCluster.ClearUpdatedMarks();

			progressionWatcher?.MarkAsCompleted();
		}

		/// <summary>
		/// Opens its own session without presenting the password and closes it on exit. The cache
		/// must already hold clusters.
		/// </summary>
		public async Task Clone()
		{
			using (var transaction = new NfcTransaction(_bleMessagingService))
			{
				var allocations = await LoadActiveAllocationClusters(transaction);
				await Clone(transaction, allocations);
			}
		}

		/// <summary>
		/// Needs a loaded cache; while the cached fields are null this throws
		/// NullReferenceException.
		/// </summary>
		public SerializableNfcContext GetSerialization()
		{
			var result = new SerializableNfcContext
			{
				AllocationsHeader = _allocationCluster.GetSerializableCluster(),
				Allocations = _allocations.GetSerializableCluster(),
				Clusters = new Dictionary<ClusterType, SerializableCluster>()
			};
			foreach (var cluster in _clusters)
			{
				result.Clusters.Add(cluster.Key, cluster.Value.GetSerializableCluster());
			}
			return result;
		}

		/// <summary>
		/// The clusters are rebuilt through ClusterFactory, so each one has the subtype matching
		/// its cluster type, as after a read from the tag.
		/// </summary>
		public void SetContextFromSerialization(SerializableNfcContext context)
		{
			ClearCache();
			_allocations = new AllocationClusters(context.Allocations.RawContent);
			_allocationCluster = new AllocationClusterHeader(context.AllocationsHeader.RawContent);
			_clusters = new Dictionary<ClusterType, ClusterBase>();
			foreach (var cluster in context.Clusters)
			{
				_clusters.Add(cluster.Key, ClusterFactory.Make(cluster.Key, cluster.Value.RawContent, (ushort)cluster.Value.StartingBlock));
			}
		}

		/// <summary>
		/// The result is the response's raw content elements joined with hyphens.
		/// </summary>
		public async Task<string> RequestUIIDNFC(INfcTransaction nfcTransaction)
		{
			var uiidNfc = new NfcMessage();
			uiidNfc.SetReadingUIIDCommand();
			NfcMessage nfcTag = await _bleMessagingService.SendNfcMessageWithResponse(uiidNfc, true);

			var uiid = string.Join("-", ((nfcTag.Payload as NfcPayload).RawContentResult));

			return uiid;
		}

		/// <summary>
		/// Adds the header's cluster count twice, plus the size of every cluster.
		/// </summary>
		public int CountBlocs()
		{
			if (_allocationCluster != null && _allocations != null)
			{
				return _allocationCluster.NbClusters + _allocationCluster.NbClusters + _allocations.ClusterDefinitions.Sum(d => d.Size);
			}

			return 0;
		}

		private int CountEditableBlocs()
		{
			if (_allocationCluster != null && _allocations != null)
			{
				return _allocationCluster.NbClusters + _allocationCluster.NbClusters + _allocations.ClusterDefinitions.Where(d => d.IsClonable || d.IsWritable).Sum(d => d.Size);
			}
			return 0;
		}

		/// <summary>
		/// Picks the cluster with the highest start not above the address. With clusters at 9 and
		/// 30, address 35 gives 30 and address 12 gives 9. If no cluster starts at or below the
		/// address, Last throws InvalidOperationException.
		/// </summary>
		private ClusterBase GetClusterFromStartBlocAdress(int startBlocAddress)
		{
			return _clusters.Values.ToList().FindAll(d => d.StartingBlock <= startBlocAddress).OrderBy(d => d.StartingBlock).Last();
		}

		private async Task LoadClusters(INfcTransaction nfcTransaction, IProgressionWatcher progressionWatcher = null)
		{
			if (_clusters != null) // Work while not in multithread environment.
			{
				return;
			}

			// Reads the allocation data only if it is not cached, then reads each cluster in table
			// order. A cluster type listed twice in the table makes Dictionary.Add throw.
			await _monoprocessing.Enqueue(async () =>
			{
				if (_allocations == null)
				{
					await LoadAllocations(nfcTransaction, progressionWatcher);
				}

				_clusters = new Dictionary<ClusterType, ClusterBase>();
				foreach (var allocationDefinition in _allocations.ClusterDefinitions)
				{
					var rawClusterContent = await ReadMemory(nfcTransaction, progressionWatcher, allocationDefinition.Address, allocationDefinition.Size);
					var clusterType = allocationDefinition.ReadClusterType();
					_clusters.Add(clusterType, ClusterFactory.Make(clusterType, rawClusterContent, allocationDefinition.Address));
				}
			});

			// Dumps every cluster bloc to the console in address order as script append lines,
			// each followed by '#' and its bloc address.
			System.Console.WriteLine($"Contenu de la mémoire NFC pour copie script.");
			foreach (var cluster in _clusters.OrderBy(d => d.Value.StartingBlock).Select(d => d.Value))
			{
				foreach (var bloc in cluster.GenerateMemoryBlocs())
				{
					System.Console.WriteLine($"{copyContent_debug(bloc)}#{bloc.BlocAddress}", "nfc copy");
				}
			}
		}

		private async Task<byte[]> ReadMemory(INfcTransaction nfcTransaction, IProgressionWatcher progressionWatcher, ushort startAddress, ushort nbBlocs)
		{
			var rawMemory = new List<byte>();
			const ushort requestSizeMaxInBlocs = 20;
			// Splits the read into requests of at most 20 blocs. 45 blocs give 3 loops of 20, 20
			// and 5. 40 blocs also give 3 loops, and the last one asks for 0 blocs and is skipped.
			var loops = (ushort)((nbBlocs / requestSizeMaxInBlocs) + 1);
			var nbBlocsToRequest = requestSizeMaxInBlocs;
			for (ushort i = 1; i <= loops; i++)
			{
				if (i == loops)
				{
					nbBlocsToRequest = (ushort)(nbBlocs % requestSizeMaxInBlocs);
				}

				if (nbBlocsToRequest > 0)
				{
					rawMemory.AddRange(await Request(nfcTransaction, progressionWatcher, startAddress, nbBlocsToRequest));
				}

				// Advances by the requested count so the next chunk starts right after the
				// previous one.
				startAddress += nbBlocsToRequest;
			}
			return rawMemory.ToArray();
		}

		private string copyContent_debug(NfcMemoryBloc bloc)
		{
			return $"eeprom.append([0x{bloc.BlocContent[0]:X2}, 0x{bloc.BlocContent[1]:X2}, 0x{bloc.BlocContent[2]:X2}, 0x{bloc.BlocContent[3]:X2}])";
		}

		private async Task LoadAllocations(INfcTransaction nfcTransaction, IProgressionWatcher progressionWatcher)
		{
			if (_allocationCluster == null)
			{
				await LoadAllocationCluster(nfcTransaction, progressionWatcher);
			}

			var rawClusterContent = await GetAllocationsBlocs(nfcTransaction, progressionWatcher, _allocationCluster.NbClusters);
			_allocations = new AllocationClusters(rawClusterContent);

			System.Console.WriteLine("Contenu des allocations clusters pour copie script.");
			foreach (var bloc in _allocations.GenerateMemoryBlocs())
			{
				System.Console.WriteLine($"{copyContent_debug(bloc)}#{bloc.BlocAddress}", "nfc copy");
			}
		}

		private async Task<byte[]> GetAllocationsBlocs(INfcTransaction nfcTransaction, IProgressionWatcher progressionWatcher, int nbClusters)
		{
			// Each cluster definition spans two blocs, read starting at the block after the
			// header.
			var nbBlocs = (byte)(nbClusters * 2);
			return await Request(nfcTransaction, progressionWatcher, AllocationAdress + 1, nbBlocs);
		}

		private async Task LoadAllocationCluster(INfcTransaction nfcTransaction, IProgressionWatcher progressionWatcher)
		{
			var rawClusterContent = await Request(nfcTransaction, progressionWatcher, AllocationAdress);
			_allocationCluster = new AllocationClusterHeader(rawClusterContent);
		}

		#region NFC Driver (low level)

		private async Task<byte[]> Request(INfcTransaction tran, IProgressionWatcher progressionWatcher, ushort address, ushort? blocs = null)
		{
			// Single-bloc reads use the single-bloc request and do not advance the watcher.
			// Multi-bloc reads report their bloc count.
			if (blocs == null || blocs == 1)
			{
				return await _bleMessagingService.RequestBlocNfc(address);
			}

			var response = await _bleMessagingService.RequestBlocsNfc(address, blocs.Value);
			progressionWatcher?.StepsCompleted(blocs ?? 1);
			return response;
		}

		#endregion

		/// <summary>
		/// Writes every bloc of each clonable cluster in the cache, changed or not. It returns the
		/// types written so that SendProductMemory skips them.
		/// </summary>
		private async Task<List<ClusterType>> Clone(INfcTransaction nfcTransaction, AllocationClusters allocations, IProgressionWatcher progressionWatcher = null)
		{
			var clonedClusters = new List<ClusterType>();
			var blocs = new List<NfcMemoryBloc>();
			foreach (var allocation in allocations.ClusterDefinitions.Where(d => d.IsClonable).Select(d => d.ReadClusterType()))
				if (_clusters.ContainsKey(allocation))
				{
					blocs.AddRange(_clusters[allocation].GenerateMemoryBlocs());
					clonedClusters.Add(allocation);
				}

			foreach (var bloc in blocs)
			{
				await _bleMessagingService.WriteBlocNfc(bloc.BlocAddress, bloc.BlocContent);
				progressionWatcher?.OneStepCompleted();
			}

			return clonedClusters;
		}

		private async Task<IdentificationCluster> LoadActiveIdentificationCluster(INfcTransaction nfcTransaction)
		{
			var allocationTable = await LoadActiveAllocationClusters(nfcTransaction);

			var identificationclusterallocation = allocationTable.ClusterDefinitions
												.FirstOrDefault(d => d.ClusterTypeCode == (byte)ClusterType.Identification);

			// If the table has no identification entry, FirstOrDefault gives null and the property
			// access throws NullReferenceException.
			var identificationclusterContent = await Request(nfcTransaction, null, identificationclusterallocation.Address, identificationclusterallocation.Size);

			return ClusterFactory.Make(ClusterType.Identification, identificationclusterContent, identificationclusterallocation.Address) as IdentificationCluster;
		}

		private async Task<AllocationClusters> LoadActiveAllocationClusters(INfcTransaction nfcTransaction)
		{
			// Block 0 is the allocation header.
			var rawClusterContent = await Request(nfcTransaction, null, 0);
			var allocationHeader = new AllocationClusterHeader(rawClusterContent);

			var rawAllocationTable = await GetAllocationsBlocs(nfcTransaction, null, allocationHeader.NbClusters);

			return new AllocationClusters(rawAllocationTable);
		}
	}
}
