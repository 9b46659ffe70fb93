/*
 * Models a material box folder whose behaviour is fixed by its MaterialBoxFolderType. The type
 * decides whether the folder counts as a subfolder, which visibility group it belongs to, what
 * type its children get, and whether a given Role may edit the folder or its contents. The
 * constructor is private, so folders come only from the static factories for top-level folders or
 * from CreateSubFolder on an existing folder. CreateSubFolder is the only path to the three
 * subfolder types. Token turns a folder into an identifier string, and Name is the only value that
 * can change once a folder exists.
 */
using QuataTix.Models.Remote;
using System;
using System.Globalization;

namespace QuataTix.Models.Materials
{
    public sealed class MaterialBoxFolder
    {
        /// <summary>
        /// Every factory below passes a named type or SubFolderType, so the switches in the
        /// properties see one of the listed values.
        /// </summary>
        private MaterialBoxFolder(string name, long documentGroupId, MaterialBoxFolderType folderType)
        {
            FolderType = folderType;
            Name = name;
            DocumentGroupId = documentGroupId;
        }

        /// <summary>
        /// Name has a public setter, so a folder can be renamed in place; DocumentGroupId and
        /// FolderType stay fixed.
        /// </summary>
        public string Name { get; set; }

        public long DocumentGroupId { get; }

        public MaterialBoxFolderType FolderType { get; }

        /// <summary>
        /// True only for PrivateSubFolder, SharedInSchoolSubFolder and SharedInCourseSubFolder.
        /// Each top-level type, and any value outside the listed ones, gives false instead of
        /// throwing.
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
        /// Collapses the eight types into three groups: the private pair; the school group (school,
        /// teachers and school subfolder); and the course group (course, class and course
        /// subfolder). Unlike IsSubFolder, an unlisted type throws ArgumentOutOfRangeException.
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
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Only SharedInCourseFolder counts as the home folder, and CreateHomeFolder is the factory
        /// that makes that type.
        /// </summary>
        public bool IsHomeFolder => FolderType == MaterialBoxFolderType.SharedInCourseFolder;

        /// <summary>
        /// A private top-level folder gets the fixed string private, because CreatePrivateFolder
        /// stores 0 as its group id. Every other type formats its DocumentGroupId in invariant
        /// culture, so group 1234 gives 1234 with no group separators whatever the user's locale.
        /// </summary>
        public string Token
        {
            get
            {
                if (FolderType == MaterialBoxFolderType.PrivateFolder) return "private";
                return DocumentGroupId.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gives the type that children of this folder receive. A subfolder maps to its own type,
        /// so nesting at any depth keeps one subfolder type. For example, SharedInClassFolder gives
        /// SharedInCourseSubFolder, and that folder's children get SharedInCourseSubFolder again.
        /// Unlisted types throw.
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
        /// Decides whether the folder itself may be edited. No top-level folder can be. A private
        /// subfolder can be edited by any role, and a shared subfolder only when role is
        /// Role.Teacher. Unlisted types return false.
        /// </summary>
        public bool CanEdit(Role role)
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
        /// Decides whether items inside the folder may be edited. Both private types allow every
        /// role, each shared type requires Role.Teacher, and unlisted types return false.
        /// </summary>
        public bool CanEditChildren(Role role)
        {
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
        /// Reads SubFolderType, so on a folder with an unlisted type this throws before any folder
        /// is made. The name and group id are used as given.
        /// </summary>
        public MaterialBoxFolder CreateSubFolder(string name, long documentGroupId)
        {
            return new MaterialBoxFolder(name, documentGroupId, SubFolderType);
        }

        /// <summary>
        /// Stores 0 as the group id; Token does not read it for this type.
        /// </summary>
        public static MaterialBoxFolder CreatePrivateFolder(string name)
        {
            return new MaterialBoxFolder(name, 0, MaterialBoxFolderType.PrivateFolder);
        }

        public static MaterialBoxFolder CreateSharedInSchoolFolder(string name, long documentGroupId)
        {
            return new MaterialBoxFolder(name, documentGroupId, MaterialBoxFolderType.SharedInSchoolFolder);
        }

        public static MaterialBoxFolder CreateSharedInTeachersFolder(string name, long documentGroupId)
        {
            return new MaterialBoxFolder(name, documentGroupId, MaterialBoxFolderType.SharedInTeachersFolder);
        }

        public static MaterialBoxFolder CreateSharedInClassFolder(string name, long documentGroupId)
        {
            return new MaterialBoxFolder(name, documentGroupId, MaterialBoxFolderType.SharedInClassFolder);
        }

        public static MaterialBoxFolder CreateHomeFolder(string name, long documentGroupId)
        {
            return new MaterialBoxFolder(name, documentGroupId, MaterialBoxFolderType.SharedInCourseFolder);
        }
    }
}
