/*
 * Describes a materials-box folder by its name, its server document-group ID and a folder type,
 * and derives every rule about the folder from that type. The type decides whether it is a
 * subfolder, which of three visibility levels it has, what type its children get, and whether a
 * role may rename it or change its contents. Folders come only from the static factories or from
 * CreateSubFolder, which passes on the parent's type in subfolder form, so a whole tree keeps one
 * visibility.
 */
using System;
using System.Globalization;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Models.Materials
{
    public sealed class MaterialBoxFolder
    {
        /// <summary>
        /// The constructor is private, so every instance has a type chosen by a factory or by
        /// SubFolderType.
        /// </summary>
        private MaterialBoxFolder(string name, long documentGroupId, MaterialBoxFolderType folderType)
        {
            FolderType = folderType;
            Name = name;
            DocumentGroupId = documentGroupId;
        }



        public string Name { get; set; }
        /// <summary>
        /// The private root folder has 0 here; every other folder has the group ID given to its
        /// factory.
        /// </summary>
        public long DocumentGroupId { get; }
        public MaterialBoxFolderType FolderType { get; }

        /// <summary>
        /// Only the three subfolder types give true. Top-level types and any value not listed give
        /// false rather than throwing, unlike Visibility and SubFolderType.
        /// </summary>
        public bool IsSubFolder
        {
            get
            {
                switch (FolderType)
                {
                    case MaterialBoxFolderType.PrivateFolder:
                        return false;
                    case MaterialBoxFolderType.PrivateSubFolder:
                        return true;
                    case MaterialBoxFolderType.SharedInSchoolFolder:
                        return false;
                    case MaterialBoxFolderType.SharedInTeachersFolder:
                        return false;
                    case MaterialBoxFolderType.SharedInSchoolSubFolder:
                        return true;
                    case MaterialBoxFolderType.SharedInCourseFolder:
                        return false;
                    case MaterialBoxFolderType.SharedInClassFolder:
                        return false;
                    case MaterialBoxFolderType.SharedInCourseSubFolder:
                        return true;
                    default:
                        return false;
                }
            }
        }
        

        /// <summary>
        /// Folds the eight types into three levels. Both private types map to Private. The school,
        /// teachers and school-subfolder types map to SharedInSchool. The course, class and
        /// course-subfolder types map to SharedInCourse.
        /// </summary>
        public MaterialBoxFolderVisibility Visibility
        {
            get
            {
                switch (FolderType)
                {
                    case MaterialBoxFolderType.PrivateFolder:
                        return MaterialBoxFolderVisibility.Private;
                    case MaterialBoxFolderType.PrivateSubFolder:
                        return MaterialBoxFolderVisibility.Private;
                    case MaterialBoxFolderType.SharedInSchoolFolder:
                        return MaterialBoxFolderVisibility.SharedInSchool;
                    case MaterialBoxFolderType.SharedInTeachersFolder:
                        return MaterialBoxFolderVisibility.SharedInSchool;
                    case MaterialBoxFolderType.SharedInSchoolSubFolder:
                        return MaterialBoxFolderVisibility.SharedInSchool;
                    case MaterialBoxFolderType.SharedInCourseFolder:
                        return MaterialBoxFolderVisibility.SharedInCourse;
                    case MaterialBoxFolderType.SharedInClassFolder:
                        return MaterialBoxFolderVisibility.SharedInCourse;
                    case MaterialBoxFolderType.SharedInCourseSubFolder:
                        return MaterialBoxFolderVisibility.SharedInCourse;
                    default:
                        // A FolderType value not listed above throws, so a new enum member has to
                        // be added both here and in SubFolderType.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// A class folder shares course visibility with the home folder, but only the course type
        /// produced by CreateHomeFolder counts as home.
        /// </summary>
        public bool IsHomeFolder => FolderType == MaterialBoxFolderType.SharedInCourseFolder;

        /// <summary>
        /// The private root, whose DocumentGroupId is 0, gives the literal "private". Every other
        /// folder, private subfolders included, gives its group ID in invariant-culture digits, for
        /// example 12345 gives "12345".
        /// </summary>
        public string Token =>
            FolderType == MaterialBoxFolderType.PrivateFolder ? "private" : DocumentGroupId.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Top-level types map to the subfolder type of the same visibility, and subfolder types
        /// map to themselves. For example, a class folder's child is SharedInCourseSubFolder, and
        /// so is that child's child.
        /// </summary>
        public MaterialBoxFolderType SubFolderType
        {
            get
            {
                switch (FolderType)
                {
                    case MaterialBoxFolderType.PrivateFolder:
                        return MaterialBoxFolderType.PrivateSubFolder;
                    case MaterialBoxFolderType.PrivateSubFolder:
                        return MaterialBoxFolderType.PrivateSubFolder;
                    case MaterialBoxFolderType.SharedInSchoolFolder:
                        return MaterialBoxFolderType.SharedInSchoolSubFolder;
                    case MaterialBoxFolderType.SharedInTeachersFolder:
                        return MaterialBoxFolderType.SharedInSchoolSubFolder;
                    case MaterialBoxFolderType.SharedInSchoolSubFolder:
                        return MaterialBoxFolderType.SharedInSchoolSubFolder;
                    case MaterialBoxFolderType.SharedInCourseFolder:
                        return MaterialBoxFolderType.SharedInCourseSubFolder;
                    case MaterialBoxFolderType.SharedInClassFolder:
                        return MaterialBoxFolderType.SharedInCourseSubFolder;
                    case MaterialBoxFolderType.SharedInCourseSubFolder:
                        return MaterialBoxFolderType.SharedInCourseSubFolder;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// フォルダ名を編集できるかを返します。
        /// </summary>
        public bool CanEdit(Role role)
        {
            // Only subfolders can be renamed. Any role may rename a private subfolder, but only
            // Role.Teacher may rename a school or course subfolder. No top-level folder can be
            // renamed.
            switch (FolderType)
            {
                case MaterialBoxFolderType.PrivateFolder:
                    return false;
                case MaterialBoxFolderType.PrivateSubFolder:
                    return true;
                case MaterialBoxFolderType.SharedInSchoolFolder:
                    return false;
                case MaterialBoxFolderType.SharedInTeachersFolder:
                    return false;
                case MaterialBoxFolderType.SharedInSchoolSubFolder:
                    return role == Role.Teacher;
                case MaterialBoxFolderType.SharedInCourseFolder:
                    return false;
                case MaterialBoxFolderType.SharedInClassFolder:
                    return false;
                case MaterialBoxFolderType.SharedInCourseSubFolder:
                    return role == Role.Teacher;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 子要素の操作ができるかを返します。
        /// </summary>
        public bool CanEditChildren(Role role)
        {
            // The private root and its subfolders let any role change their contents, while every
            // shared type requires Role.Teacher. An unlisted type gives false.
            switch (FolderType)
            {
                case MaterialBoxFolderType.PrivateFolder:
                    return true;
                case MaterialBoxFolderType.PrivateSubFolder:
                    return true;
                case MaterialBoxFolderType.SharedInSchoolFolder:
                    return role == Role.Teacher;
                case MaterialBoxFolderType.SharedInTeachersFolder:
                    return role == Role.Teacher;
                case MaterialBoxFolderType.SharedInSchoolSubFolder:
                    return role == Role.Teacher;
                case MaterialBoxFolderType.SharedInCourseFolder:
                    return role == Role.Teacher;
                case MaterialBoxFolderType.SharedInClassFolder:
                    return role == Role.Teacher;
                case MaterialBoxFolderType.SharedInCourseSubFolder:
                    return role == Role.Teacher;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// The caller cannot choose the new folder's type. An unlisted FolderType throws
        /// ArgumentOutOfRangeException through SubFolderType.
        /// </summary>
        public MaterialBoxFolder CreateSubFolder(string name, long documentGroupId) => new MaterialBoxFolder(name, documentGroupId, SubFolderType);

        public static MaterialBoxFolder CreatePrivateFolder(string name) => new MaterialBoxFolder(name, 0, MaterialBoxFolderType.PrivateFolder);

        public static MaterialBoxFolder CreateSharedInSchoolFolder(string name, long documentGroupId) => new MaterialBoxFolder(name, documentGroupId, MaterialBoxFolderType.SharedInSchoolFolder);

        /// <summary>
        /// Apart from FolderType itself, every rule in this class treats a teachers folder the same
        /// as a school folder.
        /// </summary>
        public static MaterialBoxFolder CreateSharedInTeachersFolder(string name, long documentGroupId) => new MaterialBoxFolder(name, documentGroupId, MaterialBoxFolderType.SharedInTeachersFolder);

        /// <summary>
        /// A class folder matches the home folder in every rule here except IsHomeFolder.
        /// </summary>
        public static MaterialBoxFolder CreateSharedInClassFolder(string name, long documentGroupId) => new MaterialBoxFolder(name, documentGroupId, MaterialBoxFolderType.SharedInClassFolder);

        public static MaterialBoxFolder CreateHomeFolder(string name, long documentGroupId) => new MaterialBoxFolder(name, documentGroupId, MaterialBoxFolderType.SharedInCourseFolder);
    }
}
