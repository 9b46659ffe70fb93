/*
 * Keeps one camera recorder for a chosen video-capture device and rebuilds it on request: for the
 * remembered or preferred device, for the next device in the list, or for the current device with
 * another encoding profile. Each create or dispose call first awaits the regeneration semaphore,
 * then disposes the old recorder, creates the new one, hooks its failure events, saves the device
 * id and records the profile the device ended up using. Those profiles are kept in memory per
 * device id and per photo or video, so going back to a device reuses its last profile. If any of
 * the three create methods fails, the saved device id is cleared before rethrowing. The remaining
 * members forward preview, capture, focus and zoom calls to the current recorder, and most of them
 * return defaults when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Repositories;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Storage;
using Panel = Windows.Devices.Enumeration.Panel;

namespace QuataTix.Services
{
	public class ImageRecorderManager
	{
		#region fields
		
		/// <summary>
		/// Used only to look up the localized text of the no-camera error.
		/// </summary>
		private readonly IResourceLoader _resourceLoader;
		/// <summary>
		/// Holds the id of the last device that finished initializing; it is cleared on any failed
		/// creation and whenever capture reports a failure.
		/// </summary>
		private readonly IImageRecorderSettingsRepository _userSettingsRepository;

		/// <summary>
		/// Null before the first successful creation and after disposal; it is replaced only on
		/// paths that hold the regeneration semaphore.
		/// </summary>
		private ImageRecorder _imageRecorder;
		/// <summary>
		/// Keyed by DeviceInformation.Id and held only in memory for the life of this manager.
		/// </summary>
		private readonly IDictionary<string, EncodingPreferences> _encodingPrefsDictionary;
		/// <summary>
		/// Guards the preference dictionary. It is awaited while the regeneration semaphore is
		/// already held, so the lock order is regeneration first, then preferences.
		/// </summary>
		private readonly SemaphoreContext _encodingPrefsSemaphoreContext;
		private readonly SemaphoreContext _regenerationSemaphoreContext;
		/// <summary>
		/// Device of the last successful creation. CreateImageRecorderForCurrentDeviceAsync and
		/// IsCurrentDevice read it, so both need an earlier successful creation.
		/// </summary>
		private DeviceInformation _currentDevice;
		#endregion

		
		#region constructors

		public ImageRecorderManager(
			IResourceLoader resourceLoader,
			IImageRecorderSettingsRepository userSettingsRepository
			)
		{
			_resourceLoader = resourceLoader;
			_userSettingsRepository = userSettingsRepository;
			_encodingPrefsDictionary = new Dictionary<string, EncodingPreferences>();
			_encodingPrefsSemaphoreContext = new SemaphoreContext(1, 1);
			_regenerationSemaphoreContext = new SemaphoreContext(1, 1);
		}

		#endregion

		#region public methods

		/// <summary>
		/// Device choice: the saved device if it is still listed, else the first back-panel camera,
		/// else the first in the list. Example: list [front A, back B] and saved id C not present
		/// gives B.
		/// </summary>
		public async Task CreateImageRecorderForFirstDeviceAsync(MediaStreamType mediaStreamType, CancellationToken cancellationToken)
		{
			using (var regenerationSemaphoreToken = _regenerationSemaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(regenerationSemaphoreToken.Semaphore, cancellationToken))
			{
				try
				{
					var devices = await GetCaptureDeviceListAsync(cancellationToken);
					var deviceCount = devices.Count;
					// An empty list ends here with the localized error, and the catch below also
					// clears the saved id.
					if (deviceCount <= 0)
					{
						throw new Exception(_resourceLoader.GetString("Code_CameraNotFound"));
					}

					// Updated only after the emptiness check, so a failed lookup leaves the
					// previous count.
					DeviceCount = deviceCount;

					var lastUsedDeviceId = _userSettingsRepository.GetSelectedImageRecorderDeviceId();

					DeviceInformation device = null;
					if (!string.IsNullOrEmpty(lastUsedDeviceId))
					{
						var lastUsedDevice = devices.FirstOrDefault(d => d.Id == lastUsedDeviceId);
						device = lastUsedDevice;
					}

					if (null == device)
					{
						// 背面カメラを優先（なければ先頭のカメラ）
						var backDevice = devices.FirstOrDefault(d => d.EnclosureLocation?.Panel == Panel.Back);
						device = backDevice ?? devices.FirstOrDefault();
					}

					if (null == device)
					{
						throw new Exception("Suitable device not found");
					}

					// Null when no profile is recorded yet for this device and stream type; the
					// null is passed on as the requested profile.
					var encodingProfile = await GetPreferenceAsync(device, mediaStreamType, cancellationToken);
					await CreateImageRecorderAsync(device, mediaStreamType, encodingProfile, cancellationToken);
				}
				catch
				{
					_userSettingsRepository.ClearImageRecorderDeviceId();
					throw;
				}
			}
		}

		/// <summary>
		/// Cycles through devices in enumeration order. Example: three devices with the current one
		/// at index 2 gives (2 + 1) % 3 = 0, which wraps to the first. A current device missing
		/// from the list also gives index 0.
		/// </summary>
		public async Task CreateImageRecorderForNextDeviceAsync(MediaStreamType mediaStreamType, CancellationToken cancellationToken)
		{
			using (var regenerationSemaphoreToken = _regenerationSemaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(regenerationSemaphoreToken.Semaphore, cancellationToken))
			{
				try
				{
					var devices = await GetCaptureDeviceListAsync(cancellationToken);

					DeviceCount = devices.Count;
					// The count has already been stored, so it stays up to date even when this
					// throws.
					if (DeviceCount <= 1)
					{
						throw new Exception("Only one capture device found");
					}

					var currentDeviceIndex = devices.FindIndex(IsCurrentDevice);

					// 次
					DeviceInformation nextDevice;
					if (currentDeviceIndex < 0)
					{
						nextDevice = devices[0];
					}
					else
					{
						var nextDeviceIndex = (currentDeviceIndex + 1) % devices.Count;
						nextDevice = devices[nextDeviceIndex];
					}

					var encodingProfile = await GetPreferenceAsync(nextDevice, mediaStreamType, cancellationToken);
					await CreateImageRecorderAsync(nextDevice, mediaStreamType, encodingProfile, cancellationToken);
				}
				catch
				{
					_userSettingsRepository.ClearImageRecorderDeviceId();
					throw;
				}
			}
		}

		/// <summary>
		/// Rebuilds on the same device, for example to apply another encoding profile. A null
		/// profile falls back to the one stored for this device and stream type.
		/// </summary>
		public async Task CreateImageRecorderForCurrentDeviceAsync(MediaStreamType mediaStreamType, MediaStreamEncodingPropertyProfile encodingProfile, CancellationToken cancellationToken)
		{
			using (var regenerationSemaphoreToken = _regenerationSemaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(regenerationSemaphoreToken.Semaphore, cancellationToken))
			{
				try
				{
					if (encodingProfile == null)
					{
						encodingProfile = await GetPreferenceAsync(_currentDevice, mediaStreamType, cancellationToken);
					}

					await CreateImageRecorderAsync(_currentDevice, mediaStreamType, encodingProfile, cancellationToken);
				}
				catch
				{
					_userSettingsRepository.ClearImageRecorderDeviceId();
					throw;
				}
			}
		}

		public async Task DisposeImageRecorderAsync(CancellationToken cancellationToken)
		{
			using (var regenerationSemaphoreToken = _regenerationSemaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(regenerationSemaphoreToken.Semaphore, cancellationToken))
			{
				await UnsafeDisposeImageRecorderAsync();
			}
		}

		/// <summary>
		/// Takes no lock itself and is called only from paths that already hold the regeneration
		/// semaphore; calling it twice is harmless because the field is nulled.
		/// </summary>
		private async Task UnsafeDisposeImageRecorderAsync()
		{
			if (_imageRecorder != null)
			{
				await _imageRecorder.DisposeAsync();
				_imageRecorder = null;
			}
		}

		/// <summary>
		/// Step order matters: the old recorder is released before the new one opens, and the
		/// device id is saved only after creation and event hookup succeed. The stored preference
		/// is the recorder's actual current profile, which may differ from the requested one.
		/// </summary>
		private async Task CreateImageRecorderAsync(DeviceInformation device, MediaStreamType mediaStreamType, MediaStreamEncodingPropertyProfile requestedEncodingProfile, CancellationToken cancellationToken)
		{
			try
			{
				await UnsafeDisposeImageRecorderAsync();

				_imageRecorder = await ImageRecorder.CreateImageRecorderAsync(device, mediaStreamType, requestedEncodingProfile, cancellationToken);

				_imageRecorder.UnsafeMediaCapture.Failed += ImageRecorder_OnMediaCaptureFailed;
				_imageRecorder.UnsafeMediaCapture.RecordLimitationExceeded += ImageRecorder_OnLimitationExceeded;

				// 初期化まで終わったので設定に保存しておく
				_userSettingsRepository.SaveImageRecorderDeviceId(device.Id);

				// マネージャに持たせる raw デバイス
				_currentDevice = device;

				// マネージャに持たせる現在のプロファイルインデックスも
				var encodingProfileList = _imageRecorder.GetEncodingProfiles().ToList();
				var encodingPropertyProfile = _imageRecorder.CurrentEncodingPropertyProfile;

				await SaveEncodingPreferencesAsync(device, encodingPropertyProfile, mediaStreamType == MediaStreamType.Photo, cancellationToken);

				// IndexOf relies on the profile's equality; when it is not found (-1), the index
				// falls back to 0.
				var encodingProfileIndex = encodingProfileList.IndexOf(encodingPropertyProfile);
				CurrentProfileIndex = encodingProfileIndex >= 0 ? encodingProfileIndex : 0;
			}
			catch
			{
				_userSettingsRepository.ClearImageRecorderDeviceId();
				throw;
			}
		}

		/// <summary>
		/// Entries with an empty id are dropped because ids serve as dictionary keys and for
		/// matching the current device.
		/// </summary>
		private static async Task<List<DeviceInformation>> GetCaptureDeviceListAsync(CancellationToken cancellationToken)
		{
			var deviceInformationCollection = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture).AsTask(cancellationToken);
			var deviceInformationList = deviceInformationCollection.Where(device => !string.IsNullOrEmpty(device.Id)).ToList();
			return deviceInformationList;
		}

		/// <summary>
		/// Clears the saved id so the next first-device creation does not pick the failing camera
		/// again, then re-raises with the same sender.
		/// </summary>
		private void ImageRecorder_OnMediaCaptureFailed(MediaCapture sender, MediaCaptureFailedEventArgs e)
		{
			_userSettingsRepository.ClearImageRecorderDeviceId();
			Failed?.Invoke(sender, e);
		}

		private void ImageRecorder_OnLimitationExceeded(MediaCapture sender)
		{
			RecordLimitationExceeded?.Invoke(sender);
		}

		#endregion

		#region cameras

		/// <summary>
		/// Position of the active profile in the list GetEncodingProfiles returned at the last
		/// creation.
		/// </summary>
		public int CurrentProfileIndex { get; private set; }

		public event MediaCaptureFailedEventHandler Failed;
		public event RecordLimitationExceededEventHandler RecordLimitationExceeded;

		#endregion

		#region stream

		/// <summary>
		/// Returns false without calling anything when no recorder exists.
		/// </summary>
		public async Task<bool> TryStartLivePreviewAsync(CancellationToken cancellationToken)
		{
			return _imageRecorder != null && await _imageRecorder.TryStartLivePreviewAsync(cancellationToken);
		}

		public async Task StopLivePreviewAsync(CancellationToken cancellationToken)
		{
			await _imageRecorder.StopLivePreviewAsync(cancellationToken);
		}

		#endregion

		#region actions

		public async Task<StorageFile> CapturePhotoToFileWithOrientationAsync(
			INoteSession noteSession,
			CancellationToken cancellationToken)
		{
			return await _imageRecorder.CapturePhotoToFileWithOrientationAsync(noteSession, cancellationToken);
		}

		public async Task StartVideoCaptureAsync(
			INoteSession noteSession,
			CancellationToken cancellationToken)
		{
			await _imageRecorder.StartVideoCaptureAsync(noteSession, cancellationToken);
		}

		public async Task<StorageFile> EndVideoCaptureAsync(CancellationToken cancellationToken)
		{
			return await _imageRecorder.EndVideoCaptureAsync(cancellationToken);
		}

		#endregion

		#region encoding profiles

		/// <summary>
		/// Gives an empty list rather than null when no recorder exists.
		/// </summary>
		public IEnumerable<MediaStreamEncodingPropertyProfile> GetEncodingProfiles()
		{
			return _imageRecorder?.GetEncodingProfiles() ?? new List<MediaStreamEncodingPropertyProfile>();
		}

		/// <summary>
		/// Returns null when the device has no entry or no profile for the requested stream type.
		/// </summary>
		private async Task<MediaStreamEncodingPropertyProfile> GetPreferenceAsync(DeviceInformation device, MediaStreamType mediaStreamType, CancellationToken cancellationToken)
		{
			using (var encodingPrefsSemaphoreToken = _encodingPrefsSemaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(encodingPrefsSemaphoreToken.Semaphore, cancellationToken))
			{
				EncodingPreferences encodingPreferences;
				_encodingPrefsDictionary.TryGetValue(device.Id, out encodingPreferences);
				return encodingPreferences?.GetPreference(mediaStreamType == MediaStreamType.Photo);
			}
		}

		/// <summary>
		/// Existing entries update only the slot for the given stream type and keep the other one.
		/// New entries start with the other slot null.
		/// </summary>
		private async Task SaveEncodingPreferencesAsync(DeviceInformation device, MediaStreamEncodingPropertyProfile encodingProfile, bool isPhoto, CancellationToken cancellationToken)
		{
			using (var encodingPrefsSemaphoreToken = _encodingPrefsSemaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(encodingPrefsSemaphoreToken.Semaphore, cancellationToken))
			{
				if (_encodingPrefsDictionary.ContainsKey(device.Id))
				{
					_encodingPrefsDictionary[device.Id].SetPreference(encodingProfile, isPhoto);
					return;
				}

				var newEncodingPreferences = EncodingPreferences.CreateFromSinglePreference(encodingProfile, isPhoto);
				_encodingPrefsDictionary[device.Id] = newEncodingPreferences;
			}
		}

		/// <summary>
		/// The last used profile for photo and for video on one device; a slot stays null until
		/// that stream type is first created.
		/// </summary>
		private class EncodingPreferences
		{
			private MediaStreamEncodingPropertyProfile _photo;
			private MediaStreamEncodingPropertyProfile _video;

			private EncodingPreferences(MediaStreamEncodingPropertyProfile photo, MediaStreamEncodingPropertyProfile video)
			{
				_photo = photo;
				_video = video;
			}

			public static EncodingPreferences CreateFromSinglePreference(MediaStreamEncodingPropertyProfile profile, bool isPhoto)
			{
				return isPhoto ? new EncodingPreferences(profile, null) : new EncodingPreferences(null, profile);
			}

			public MediaStreamEncodingPropertyProfile GetPreference(bool isPhoto)
			{
				return isPhoto ? _photo : _video;
			}

			public void SetPreference(MediaStreamEncodingPropertyProfile profile, bool isPhoto)
			{
				if (isPhoto)
				{
					_photo = profile;
				}
				else
				{
					_video = profile;
				}
			}
		}

		#endregion

		#region auto focus

		public bool IsAutoFocusSupported => _imageRecorder?.IsAutoFocusRegionSupported ?? false;

		public void SetAutoFocusRegion(Rect region)
		{
			_imageRecorder?.SetAutoFocusRegionOfInterest(region);
		}

		public void ClearAutoFocusRegion()
		{
			_imageRecorder?.ClearAutoFocusRegionOfInterest();
		}

		public void ReapplyAutoFocus()
		{
			_imageRecorder?.ReapplyAutoFocus();
		}

		#endregion

		#region zoom

		public bool IsZoomSupported => _imageRecorder?.IsZoomSupported ?? false;

		/// <summary>
		/// Without a recorder these report max 10, min 1 and step 1, while Zoom reads 0.
		/// </summary>
		public double ZoomMax => _imageRecorder?.ZoomMax ?? 10.0;
		public double ZoomMin => _imageRecorder?.ZoomMin ?? 1.0;
		public double ZoomStep => _imageRecorder?.ZoomStep ?? 1.0;

		public double Zoom
		{
			get { return _imageRecorder?.Zoom ?? 0; }
			set
			{
				// Writes are ignored while no recorder exists.
				if (_imageRecorder == null) return;
				_imageRecorder.Zoom = value;
			}
		}

		public void ScaleZoom(float scale)
		{
			_imageRecorder?.ScaleZoom(scale);
		}

		#endregion

		#region media capture

		public MediaCapture GetLivePreviewSource()
		{
			return _imageRecorder?.UnsafeMediaCapture;
		}

		#endregion

		#region camera state

		public bool IsCurrentDeviceFrontFacing => _imageRecorder?.IsCurrentDeviceFrontFacing ?? false;

		/// <summary>
		/// Set only by the first-device and next-device methods; zero until one of them has listed
		/// devices.
		/// </summary>
		public int DeviceCount { get; private set; }

		public Size? LivePreviewImageSize => _imageRecorder?.LivePreviewImageSize;

		#endregion

		#region predicates
		
		/// <summary>
		/// Matches by id because DeviceInformation objects are fetched again on every listing.
		/// </summary>
		private bool IsCurrentDevice(DeviceInformation device)
		{
			return device.Id == _currentDevice.Id;
		}

		#endregion
	}
}
